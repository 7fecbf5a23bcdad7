/*
 * Full-screen panel that, while active, closes on any key press or on a click routed to
 * OnAnywhereClicked; closing hides it and shows the title dialog, which is located once in Start.
 */
using UnityEngine;

namespace Game
{
    public class BreakdownDialog : LocatorBehaviour
    {
        private TitleDialog _titleDialog;

        void Start()
        {
            _titleDialog = Locate<TitleDialog>();
        }

        void Update()
        {
            if( Input.anyKeyDown )
            {
                Close();
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnAnywhereClicked()
        {
            Close();
        }

        private void Close()
        {
            _titleDialog.Show();
            Hide();
        }
    }
}
