/*
 * Toggles the ready-up prompt and exposes both players' InputElement components; ShowSolo reuses
 * Show and then disables only the second input.
 */
using UnityEngine;

namespace Game
{
    public class InputPromptDialog : LocatorBehaviour 
    {
        [SerializeField] private InputElement m_Player1Input;
        [SerializeField] private InputElement m_Player2Input;

        public InputElement Player1Input { get { return m_Player1Input; } }
        public InputElement Player2Input { get { return m_Player2Input; } }

        public void Show ()
        {
            gameObject.SetActive(true);

            m_Player1Input.enabled = true;
            m_Player2Input.enabled = true;
        }

        // player 2's presses come from the AI, not the keyboard
        public void ShowSolo ()
        {
            Show();

            // Must come after Show, which enables both inputs; in the other order player 2's input
            // would end up enabled.
            m_Player2Input.enabled = false;
        }

        public void Hide ()
        {
            gameObject.SetActive(false);
        }
    }
}
