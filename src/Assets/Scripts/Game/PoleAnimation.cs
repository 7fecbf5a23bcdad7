/*
 * Feeds a frequency and an amplitude into an Animator each frame with damping, and switches a set
 * of rigidbodies between kinematic and physics-driven. Callers set Frequency and Amplitude, and
 * Update passes them on.
 */
using UnityEngine;

public class PoleAnimation : MonoBehaviour
{
    public Animator animator;

    [SerializeField] private Rigidbody[] m_Rigidbodies;

    private float _frequency;
    private float _amplitude;

    private int _FrequencyHash = Animator.StringToHash("frequency");
    private int _AmplitudeHash = Animator.StringToHash("amplitude");

    public float Frequency
    {
        get{return _frequency;}
        set{_frequency = value;}
    }

    public float Amplitude
    {
        get{return _amplitude;}
        set{_amplitude = value;}
    }

    [SerializeField] private float m_SmoothTime = 0.1f;

    public bool AnimatorEnabled
    {
        get{return animator.enabled;}
        set{animator.enabled = value;}
    }

    /// <summary>
    /// Enabled means physics-driven. The setter makes every listed body non-kinematic, while the
    /// getter reads only the first one.
    /// </summary>
    public bool RigidbodiesEnabled
    {
        get{return !m_Rigidbodies[0].isKinematic;}
        set
        {
            for (int i = 0; i < m_Rigidbodies.Length; i++)
            {
                var rb = m_Rigidbodies[i];
                rb.isKinematic = !value;
            }
        }
    }

    private void Update ()
    {
        // The damped SetFloat overload moves each parameter toward its target over roughly
        // m_SmoothTime seconds, so abrupt changes reach the animation smoothly.
        animator.SetFloat(_FrequencyHash, _frequency, m_SmoothTime, Time.deltaTime);
        animator.SetFloat(_AmplitudeHash, _amplitude, m_SmoothTime, Time.deltaTime);
    }
}
