/*
 * Mirrors one keyboard key on screen. Every frame Update reads the key, and the IsKeyDown setter
 * swaps the key sprite and moves the letter between its up and down positions. ShowReadyUp toggles
 * a ready prompt, and while the prompt is on, Update moves it between two positions along an
 * animation curve.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class InputElement : MonoBehaviour 
    {
        [SerializeField] private Transform m_ReadyUpTranform;
        [SerializeField] private Transform m_LetterTransform;

        [SerializeField] private Image m_KeyImage;

        [SerializeField] private Sprite m_KeyUpSprite;
        [SerializeField] private Sprite m_KeyDownSprite;

        [SerializeField] private AnimationCurve m_ReadyUpCurve;
        [SerializeField] private float m_ReadyUpTime;

        [SerializeField] private KeyCode m_KeyCode;

        [SerializeField] private Vector3 m_ReadyUpPosA = default(Vector3);
        [SerializeField] private Vector3 m_ReadyUpPosB = default(Vector3);

        [SerializeField] private Vector3 m_KeyUpLetterPos = default(Vector3);
        [SerializeField] private Vector3 m_KeyDownLetterPos = default(Vector3);

        private bool _isKeyDown;
        private bool _showReadyUp;

        /// <summary>
        /// The setter also updates the visuals. Update overwrites it with the real key state every
        /// frame, so values set from elsewhere last at most one frame.
        /// </summary>
        public bool IsKeyDown
        {
            get{return _isKeyDown;}
            set
            {
                _isKeyDown = value;

                m_LetterTransform.localPosition = value ? m_KeyDownLetterPos : m_KeyUpLetterPos;
                m_KeyImage.sprite = value ? m_KeyDownSprite : m_KeyUpSprite;
            }
        }

        public bool ShowReadyUp 
        {
            get{return _showReadyUp;}
            set
            {
                _showReadyUp = value;
                m_ReadyUpTranform.gameObject.SetActive(value);
            }
        }

        private void Update ()
        {
            IsKeyDown = Input.GetKey(m_KeyCode);

            if (!_showReadyUp)
            {
                return;
            }

            // The curve is sampled at Time.time / m_ReadyUpTime, which is the game clock since
            // startup, not the time since the prompt appeared. With a ready-up time of 0.5, at 3 s
            // the curve is read at 6, so the motion depends on the curve's wrap mode.
            m_ReadyUpTranform.localPosition = Vector3.Lerp(m_ReadyUpPosA, m_ReadyUpPosB, m_ReadyUpCurve.Evaluate(Time.time / m_ReadyUpTime));
        }
    }
}
