using UnityEngine;

namespace Game
{
	public class TransformLocalOffset : MonoBehaviour
	{
		[SerializeField] 
		private float m_MinDistance;
		
		[SerializeField] 
		private float m_MaxDistance;

		[SerializeField]
		private Vector3 m_MinOffset;
		
		[SerializeField]
		private Vector3 m_MaxOffset;

		[SerializeField] private AnimationCurve m_XCurve;
		[SerializeField] private AnimationCurve m_YCurve;
		[SerializeField] private AnimationCurve m_ZCurve;
		
		[SerializeField] private Transform[] m_Targets;

		private float _distance;

		public float DistanceNormalized
		{
			// Maps distance to 0..1. For example, min 2, max 10 and distance 6 give 0.5. The two
			// settings must differ or this divides by zero.
			get { return (_distance - m_MinDistance) / (m_MaxDistance - m_MinDistance); }
		}
		
		private Transform _transform;

		void Awake()
		{
			_transform = GetComponent<Transform>();
		}
		
		void Update()
		{
			// Return if there are no targets to follow
			if (m_Targets.Length == 0)
			{
				return;
			}

			// Calculate the distance
			_distance = GetDistance();
			// GetDistance clamps, so norm stays within 0..1 when the curves are evaluated.
			float norm = DistanceNormalized;
			
			Vector3 localPosition = _transform.localPosition;
			
			// Separate curves shape each axis independently between the min and max offsets.
			localPosition.x = Mathf.Lerp(m_MinOffset.x, m_MaxOffset.x, m_XCurve.Evaluate(norm));
			localPosition.y = Mathf.Lerp(m_MinOffset.y, m_MaxOffset.y, m_YCurve.Evaluate(norm));
			localPosition.z = Mathf.Lerp(m_MinOffset.z, m_MaxOffset.z, m_ZCurve.Evaluate(norm));

			_transform.localPosition = localPosition;
		}

		public void SetTargets(Transform[] targets)
		{
			m_Targets = targets;
		}

		public void ResetFollow()
		{
			_distance = Mathf.Clamp(GetDistance(), m_MinDistance, m_MaxDistance);			
			float norm = DistanceNormalized;
			
			Vector3 localPosition = _transform.localPosition;
			
			localPosition.x = Mathf.Lerp(m_MinOffset.x, m_MaxOffset.x, m_XCurve.Evaluate(norm));
			localPosition.y = Mathf.Lerp(m_MinOffset.y, m_MaxOffset.y, m_YCurve.Evaluate(norm));
			localPosition.z = Mathf.Lerp(m_MinOffset.z, m_MaxOffset.z, m_ZCurve.Evaluate(norm));

			_transform.localPosition = localPosition;
		}

		private float GetDistance()
		{
			// Early return if we have one target, return the minimum distance setting
			if (m_Targets.Length == 1)
			{
				// A single target has no spread, so it gives norm 0 and the minimum offsets.
				return m_MinDistance;
			}
			
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			
			// Get the extents from the targets, so we can get the distance from them
			for (int i = 0; i < m_Targets.Length; i++)
			{
				Transform target = m_Targets[i];

				// If every target is null, the sentinels stay apart, the distance overflows to
				// infinity and is clamped to m_MaxDistance.
				if (target != null)
				{
					min = Vector3.Min(min, target.position);
					max = Vector3.Max(max, target.position);
				}
			}
			
			// Return the calculated distance, clamped between a min and max based on the settings
			return Mathf.Clamp(Vector3.Distance(min, max), m_MinDistance, m_MaxDistance);
		}
	}
}
