/*
 * Detects the lance passing through body-part triggers and reports the hit to the part. It can
 * also exclude a rider's colliders from touching the lance.
 */
using UnityEngine;

namespace Game
{
	public class LanceModel : MonoBehaviour
	{
		[SerializeField]
		private PoleAnimation m_Animator;
		[SerializeField]
		private SkinnedMeshRenderer[] m_LanceParts;
		[SerializeField]
		private Collider[] m_Colliders;

		public PoleAnimation Animator { get { return m_Animator; } }

		private void OnTriggerEnter( Collider other )
		{
			var bodyPart = other.GetComponent<BodyPart>();
			if ( bodyPart != null )
			{
				// The reported impact point is the struck collider's transform position, not the
				// contact point.
				bodyPart.RaiseHit( other.transform.position );
			}
		}

		/// <summary>
		/// Every pair is ignored, so 5 body colliders and 2 lance colliders make 10 calls.
		/// </summary>
		public void IgnoreColliders( Collider[] bodyColliders )
		{
			for ( int i = 0; i < bodyColliders.Length; i++ )
			{
				var bodyCollider = bodyColliders[ i ];
				for ( int j = 0; j < m_Colliders.Length; j++ )
				{
					var lanceCollider = m_Colliders[ j ];
					Physics.IgnoreCollision( bodyCollider, lanceCollider, true );
				}
			}
		}
	}
}
