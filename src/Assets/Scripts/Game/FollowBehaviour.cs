/*
 * Pairs one camera with a TransformFollow that moves the rig and a TransformLocalOffset that sets
 * its local offset. CameraSetup can switch the camera on or off, read its world x, and send
 * targets to either part or to both.
 */
using UnityEngine;

namespace Game
{
	public class FollowBehaviour : MonoBehaviour
	{
		[SerializeField] private Camera m_Camera;

		[SerializeField] private TransformFollow m_Follow;

		[SerializeField] private TransformLocalOffset m_Offset;

		public bool IsRendering
		{
			get { return m_Camera.enabled; }
			set { m_Camera.enabled = value; }
		}

		public float Position
		{
			get { return m_Camera.transform.position.x; }
		}

		public void SetTargets(Transform[] targets)
		{
			m_Follow.SetTargets(targets);
			m_Offset.SetTargets(targets);
		}

		public void SetFollowTargets(Transform[] targets)
		{
			m_Follow.SetTargets(targets);
		}

		public void SetOffsetTargets(Transform[] targets)
		{
			m_Offset.SetTargets(targets);
		}

		public void ResetFollows()
		{
			m_Follow.ResetFollow();
			m_Offset.ResetFollow();
		}
	}
}
