/*
 * Handles key presses on the title screen. Start looks up the controller, camera setup and three
 * other dialogs through the locator, and Update reads from them, so they must be findable by the
 * time Start runs. The solo and versus keys both go through StartGame: it records the mode on the
 * controller, hides this dialog, moves the cameras to the game view, then shows the input prompt
 * and fight dialog in solo or two-player form. The breakdown key hides this dialog and shows the
 * breakdown dialog instead.
 */
using UnityEngine;

namespace Game
{
    public class TitleDialog : LocatorBehaviour
    {
        [SerializeField]
        private KeyCode m_SoloKey;
        [SerializeField]
        private KeyCode m_VersusKey;
        [SerializeField]
        private KeyCode m_BreakdownKey;

        private GameController _gameController;
        private CameraSetup _camera;
        private InputPromptDialog _inputDialog;
        private FightDialog _fightDialog;
        private BreakdownDialog _breakdownDialog;

        void Start()
        {
            _gameController = Locate<GameController>();
            _camera = Locate<CameraSetup>();
            _inputDialog = Locate<InputPromptDialog>();
            _fightDialog = Locate<FightDialog>();
            _breakdownDialog = Locate<BreakdownDialog>();
        }

        void Update()
        {
            // The keys are checked in the order solo, versus, breakdown, so if several go down on
            // one frame, only the first acts.
            if( Input.GetKeyDown(m_SoloKey) )
            {
                StartGame(true);
            }
            else if( Input.GetKeyDown(m_VersusKey) )
            {
                StartGame(false);
            }
            else if( Input.GetKeyDown(m_BreakdownKey) )
            {
                Hide();
                _breakdownDialog.Show();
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

        private void StartGame(bool solo)
        {
            _gameController.IsSolo = solo;
            Hide();
            _camera.GoToGameView();

            if(solo)
            {
                _inputDialog.ShowSolo();
                _fightDialog.ShowSolo();
            }
            else
            {
                _inputDialog.Show();
                _fightDialog.Show();
            }
        }
    }
}
