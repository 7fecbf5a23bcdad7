/*
 * Moves each source transform to the target at the same index when GoToGameView is called. The
 * move lasts m_Time seconds, its progress is shaped by m_Curve, and m_Targets needs at least as
 * many entries as m_Sources.
 */
using UnityEngine;
using System.Collections;

// controls the lerping of the cameras to their positions for the start of the game
namespace Game
{
    public class CameraLerp : MonoBehaviour
    {
        [SerializeField]
        private Transform[] m_Sources;

        [SerializeField]
        private Transform[] m_Targets;

        [SerializeField]
        private AnimationCurve m_Curve;

        [SerializeField]
        private float m_Time;

        private float _startRotation;
        private Vector3 _startOffset;


        void Awake()
        {
        }

        // call this from the menu system
        public void GoToGameView()
        {
            for (int i = 0; i < m_Sources.Length; i++)
            {
                StartCoroutine(LerpTo(m_Sources[i], m_Targets[i], m_Time));
            }
        }

        private IEnumerator LerpTo(Transform source, Transform target, float time)
        {
            // The start pose is captured once, while the target pose is read again every frame so
            // a moving target is still reached.
            Vector3 startPos = source.position;
            Quaternion startRotation = source.rotation;

            float t = 0.0f;
            while (t < time)
            {
                // Clamped so the last frame evaluates the curve at exactly 1; with m_Time of zero
                // or less the loop never runs and nothing moves.
                t = Mathf.Min(t + Time.deltaTime, time);
                float ct = m_Curve.Evaluate(t / time);

                source.position = Vector3.Lerp(startPos, target.position, ct);
                source.rotation = Quaternion.Lerp(startRotation, target.rotation, ct);

                yield return null;
            }

        }

    }
}
