using UnityEngine;

namespace Game
{
	public class TransformFollow : MonoBehaviour
	{
		[SerializeField] private float m_Speed;
		[SerializeField] private float m_Acceleration;
		[SerializeField] private float m_FalloffDistance;

		[SerializeField] 
		private FollowType m_FollowType;

		[SerializeField] private AnimationCurve m_Falloff; 

		[SerializeField] 
		private Transform[] m_Targets;

		private Vector3 _velocity;
		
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

			// Grab the target and calculate the movement direction and velocity
			Vector3 target = GetPoint();
			Vector3 direction = (target - _transform.position).normalized;
			float distance = Vector3.Distance(_transform.position, target);
			// Speed scales by the curve at distance over m_FalloffDistance, capped at 1. For
			// example, falloff 10 and distance 4 evaluate the curve at 0.4.
			float falloff = m_Falloff.Evaluate(Mathf.Min(1.0f, distance / m_FalloffDistance));
			direction = direction * m_Speed * falloff;
			
			// This line makes the velocity fall off towards a stop instead of instantly stopping
			_velocity = Vector3.MoveTowards(_velocity, direction, m_Acceleration * Time.deltaTime);

			Vector3 position = _transform.position;

			// Each axis moves at its own speed and MoveTowards stops at the target, so no axis
			// overshoots.
			position.x = Mathf.MoveTowards(position.x, target.x, Mathf.Abs(_velocity.x) * Time.deltaTime);
			position.y = Mathf.MoveTowards(position.y, target.y, Mathf.Abs(_velocity.y) * Time.deltaTime);
			position.z = Mathf.MoveTowards(position.z, target.z, Mathf.Abs(_velocity.z) * Time.deltaTime);

			_transform.position = position;
		}

		public void SetTargets(Transform[] targets)
		{
			m_Targets = targets;
		}

		/// <summary>
		/// Centre of the bounding box of the non-null targets.
		/// </summary>
		private Vector3 UpdateExtents()
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			
			// Get the extents by finding the min and max positions of the targets
			for (int i = 0; i < m_Targets.Length; i++)
			{
				Transform target = m_Targets[i];

				if (target != null)
				{
					min = Vector3.Min(min, target.position);
					max = Vector3.Max(max, target.position);
				}
			}
			// Halving before adding keeps the sum within float range. With no valid targets, the
			// two sentinels cancel to zero.
			min *= 0.5f;
			max *= 0.5f;
			return min + max;
		}

		private Vector3 UpdateAverage()
		{
			Vector3 point = Vector3.zero;
			int validTargetCount = 0;

			for (int i = 0; i < m_Targets.Length; i++)
			{
				Transform target = m_Targets[i];
				
				if (target != null)
				{
					point += target.position;
					validTargetCount++;
				}
			}

			// Early return in case we have no targets
			if (validTargetCount == 0)
			{
				return point;
			}
			
			// Get the average point by taking the average of all valid targets
			point /= (float)validTargetCount;

			return point;
		}

		private Vector3 GetPoint()
		{
			Vector3 value = _transform.position;

			// Early return in case we only have one target, just return the position of target.
			if (m_Targets.Length == 1 && m_Targets[0] != null)
			{
				value = m_Targets[0].position;
			}
			// Else return the calculated average or extents based on the follow type.
			else
			{
				// Any other follow type keeps the current position, so the transform stays put.
				switch (m_FollowType)
				{
					case FollowType.Average:
						value = UpdateAverage();
						break;
					case FollowType.Extents:
						value = UpdateExtents();
						break;
				}
			}

			return value;
		}

		public void ResetFollow()
		{
			_transform.position = GetPoint();
		}
	}
}
