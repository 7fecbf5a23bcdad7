/*
 * Collects the knight rig's references and merges hits from every listed BodyPart into the single
 * OnBodyHit event, so listeners subscribe once instead of once per part. BodyColliders can be
 * passed to LanceModel.IgnoreColliders so a lance skips collisions with them.
 */
using PelviVio.Extensions;
using UnityEngine;

namespace Game
{
	public class KnightModel : MonoBehaviour
	{
		[SerializeField]
		private AnimationBoard m_Animator;
		[SerializeField]
		private Transform m_LanceAnchor;
		[SerializeField]
		private Collider[] m_BodyColliders;
		[SerializeField]
		private BodyPart[] m_BodyParts;
		[SerializeField]
		private Transform m_GameArmature;
		[SerializeField]
		private DamageInfo m_HeadDamageInfo;
		[SerializeField]
		private DamageInfo m_LeftArmDamageInfo;
		[SerializeField]
		private DamageInfo m_LeftLegDamageInfo;
		[SerializeField]
		private DamageInfo m_RightLegDamageInfo;

		public event UnityEngine.Events.UnityAction<BodyPart, Vector3> OnBodyHit;

		public Transform LanceAnchor { get { return m_LanceAnchor; } }
		public AnimationBoard Animator { get { return m_Animator; } }
		public Collider[] BodyColliders { get { return m_BodyColliders; } }
		public DamageInfo HeadDamageInfo { get { return m_HeadDamageInfo; } }
		public DamageInfo LeftArmDamageInfo { get { return m_LeftArmDamageInfo; } }
		public DamageInfo LeftLegDamageInfo { get { return m_LeftLegDamageInfo; } }
		public DamageInfo RightLegDamageInfo { get { return m_RightLegDamageInfo; } }
		public Transform GameArmature { get { return m_GameArmature; } }

		private void Awake()
		{
			// Subscribing in Awake needs every entry in m_BodyParts to be assigned, because a null
			// entry throws here.
			for ( int i = 0; i < m_BodyParts.Length; i++ )
			{
				var part = m_BodyParts[ i ];
				part.OnHit += RaiseOnBodyHit;
			}
		}

		private void OnDestroy()
		{
			for ( int i = 0; i < m_BodyParts.Length; i++ )
			{
				var part = m_BodyParts[ i ];
				// Parts may already be destroyed when the knight is, so those are skipped instead
				// of dereferenced.
				if ( part == null ) continue;
				part.OnHit -= RaiseOnBodyHit;
			}
		}

		/// <summary>
		/// Forwards the part and impact point unchanged. Nothing happens when no listener is
		/// attached.
		/// </summary>
		public void RaiseOnBodyHit( BodyPart bodyPart, Vector3 impactPoint )
		{
			if ( OnBodyHit != null )
				OnBodyHit( bodyPart, impactPoint );
		}
	}
}
