/*
 * Registers the behaviours listed in the inspector with the shared Locator when the object wakes
 * or a pool spawns it, and removes them when it is recycled or destroyed.
 */
using PelviVio.Pooling;
using UnityEngine;

namespace Game
{
	public sealed class Locatable : MonoBehaviour, IPoolable
	{
		[SerializeField]
		private MonoBehaviour[] m_Behaviours;

		private Locator _locator;

		void IPoolable.OnSpawn( PoolManager pool )
		{
			Register();
		}

		void IPoolable.OnRecycle( PoolManager pool )
		{
			Deregister();
		}

		private void Awake()
		{
			Register();
		}

		private void OnDestroy()
		{
			Deregister();
		}

		private void Register()
		{
			// This guard stops Awake followed by a pool spawn from adding the same behaviours
			// twice.
			if ( _locator != null )
				return;
			_locator = Locator.Get();
			for ( int i = 0; i < m_Behaviours.Length; i++ )
			{
				var behaviour = m_Behaviours[ i ];
				_locator.Register( behaviour );
			}
		}

		private void Deregister()
		{
			if ( _locator == null )
				return;
			for ( int i = 0; i < m_Behaviours.Length; i++ )
			{
				var behaviour = m_Behaviours[ i ];
				_locator.Deregister( behaviour );
			}
			_locator = null;
		}
	}
}
