/*
 * Holds the inspector references for a horse rig: its animation board, the anchor the knight rides
 * on, the dust effects and the damage settings per body region. It exposes them to other code as
 * read-only properties.
 */
using UnityEngine;

namespace Game
{
	public class HorseModel : MonoBehaviour
	{
		[SerializeField]
		private AnimationBoard m_Animator;
		[SerializeField]
		private Transform m_KnightAnchor;
		[SerializeField]
		private HorseDust m_HorseDust;
		[SerializeField]
		private DamageInfo m_HeadDamageInfo;
		[SerializeField]
		private DamageInfo m_NeckDamageInfo;
		[SerializeField]
		private DamageInfo m_LeftLegDamageInfo;
		[SerializeField]
		private DamageInfo m_RightLegDamageInfo;

		/// <summary>
		/// These properties have getters only, so the references come from the inspector and cannot
		/// be reassigned through them.
		/// </summary>
		public Transform KnightAnchor { get { return m_KnightAnchor; } }
		public AnimationBoard Animator { get { return m_Animator; } }
		public DamageInfo HeadDamageInfo { get { return m_HeadDamageInfo; } }
		public DamageInfo NeckDamageInfo { get { return m_NeckDamageInfo; } }
		public DamageInfo LeftLegDamageInfo { get { return m_LeftLegDamageInfo; } }
		public DamageInfo RightLegDamageInfo { get { return m_RightLegDamageInfo; } }
		public HorseDust HorseDust { get { return m_HorseDust; } }
	}
}
