/*
 * Shows the round result and hides the dialog; Show and ShowDraw both go through ShowOnly, which
 * picks one of the three result objects before the dialog itself is activated.
 */
using UnityEngine;

namespace Game
{
    public class RoundOverDialog : LocatorBehaviour 
    {
        [SerializeField] private GameObject m_LeftWon;
        [SerializeField] private GameObject m_RightWon;
        [SerializeField] private GameObject m_Draw;

        public void Show (bool leftPlayerWon)
        {
            ShowOnly(leftPlayerWon ? m_LeftWon : m_RightWon);
        }

        public void ShowDraw ()
        {
            ShowOnly(m_Draw);
        }

        public void Hide ()
        {
            gameObject.SetActive(false);
        }

        private void ShowOnly (GameObject result)
        {
            // Each result object is switched by comparing it with the argument, so the one passed
            // in turns on and the others turn off. Hide leaves them as they were until the next
            // call resets them.
            m_LeftWon.SetActive(result == m_LeftWon);
            m_RightWon.SetActive(result == m_RightWon);
            m_Draw.SetActive(result == m_Draw);

            gameObject.SetActive(true);
        }
    }
}
