/*
 * Pool-driven base class that registers the concrete subclass with the Locator on birth and
 * removes it on death. Subclasses query the registry through the cached locator.
 */
using PelviVio.Pooling;
using UnityEngine;

namespace Game
{
	public class LocatorBehaviour : PoolBehaviour
	{
		private Locator _locator;

		protected override void OnBirth()
		{
			base.OnBirth();
			if ( _locator != null ) return;
			_locator = Locator.Get();
			// The cast selects the non-generic overload, which keys by runtime type such as
			// PlayerAI. Without it, Register<LocatorBehaviour> would be the better match.
			_locator.Register( (MonoBehaviour)this );
		}

		protected override void OnDeath()
		{
			base.OnDeath();
			if ( _locator == null ) return;
			_locator.Deregister( (MonoBehaviour)this );
			_locator = null;
		}

		/// <summary>
		/// Needs OnBirth to have run, because _locator is null before that and after OnDeath.
		/// </summary>
		protected T Locate<T>() where T : MonoBehaviour
		{
			return _locator.Locate<T>();
		}

		public T LocateWithTag<T>( string t ) where T : MonoBehaviour
		{
			return _locator.LocateWithTag<T>( t );
		}

		public void LocateAll<T>( System.Collections.Generic.List<T> outList ) where T : MonoBehaviour
		{
			_locator.LocateAll<T>( outList );
		}

		public void LocateAllWithTag<T>( System.Collections.Generic.List<T> outList, string t ) where T : MonoBehaviour
		{
			_locator.LocateAllWithTag<T>( outList, t );
		}
	}
}
