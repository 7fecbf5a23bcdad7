/*
 * Connects gameplay code to a character's Animator and rigidbodies. Speed is stored and eased into
 * the animator's speed parameter every frame, and the animator and the physics bodies can each be
 * switched on or off.
 */
using UnityEngine;

public class AnimationBoard : MonoBehaviour
{
    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private Rigidbody[] m_Rigidbodies;

    /// <summary>
    /// Hashed once, so the per-frame SetFloat avoids looking the parameter up by string.
    /// </summary>
    private readonly static int _SpeedHash = Animator.StringToHash("speed");

    private float _speed;

    [SerializeField]
    private float m_SpeedTransitionDuration = 0.1f;

    public float Speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

    public bool AnimatorEnabled
    {
        get { return m_Animator.enabled; }
        set { m_Animator.enabled = value; }
    }

    public bool RigidbodiesEnabled {
        // Reports only the first body and takes the others to match it, as the setter below always
        // writes the same state to every body.
        get { return !m_Rigidbodies[0].isKinematic; }
        set
        {
            for (int i = 0; i < m_Rigidbodies.Length; i++)
            {
                Rigidbody r = m_Rigidbodies[i];
                r.isKinematic = !value;
            }
        }
    }

    void Update()
    {
        // The damped overload eases the parameter toward _speed over about
        // m_SpeedTransitionDuration seconds instead of jumping straight to it.
        m_Animator.SetFloat(_SpeedHash, _speed, m_SpeedTransitionDuration, Time.deltaTime);
    }
}
