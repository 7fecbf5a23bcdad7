/*
 * Marks a rigidbody limb with its body-part type and gore prefab, and relays hits on it to OnHit
 * subscribers. LanceModel raises these hits and KnightModel forwards them.
 */
using PelviVio.Pooling;
using UnityEngine;

namespace Game
{
	[RequireComponent( typeof( Rigidbody ) )]
	public class BodyPart : MonoBehaviour
	{
		[System.Serializable]
		private class HitEvent : UnityEngine.Events.UnityEvent<BodyPart, Vector3>
		{
		}
		[SerializeField]
		private BodyPartType m_Type;
		[SerializeField]
		private GameObject m_GorePrefab;

		private GameObject _gorePrefab;
		private PoolManager _pool;

		public GameObject GorePrefab { get { return m_GorePrefab; } }

		private void Awake()
		{
			_pool = Locator.Get().Locate<PoolManager>();
		}

		public BodyPartType Type { get { return m_Type; } }

		/// <summary>
		/// Passes this part along with the point, so one handler can serve every part.
		/// </summary>
		public void RaiseHit( Vector3 impactPoint )
		{
			if ( OnHit != null )
				OnHit.Invoke( this, impactPoint );
		}

		public event UnityEngine.Events.UnityAction<BodyPart, Vector3> OnHit;
	}
}
