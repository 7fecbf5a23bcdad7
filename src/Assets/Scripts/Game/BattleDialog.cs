/*
 * Shows each player's speed slider, vulnerability meter and coloured bar during a charge,
 * refreshed every frame from the PlayerKnight pair given to Show. Each frame UpdatePlayer runs
 * once per side with the arguments swapped, so each slider reads its own player against the
 * opponent. CheckPlayerColor then eases each bar toward a colour chosen from the player's strength
 * and the GameController's win prediction. Show supplies the players and activates the object, and
 * Hide deactivates it, which stops the per-frame refresh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class BattleDialog : LocatorBehaviour 
    {
        [SerializeField] private Slider m_Player1Slider;
        [SerializeField] private Slider m_Player2Slider;

        [SerializeField] private Image m_Player1Bar;
        [SerializeField] private Image m_Player2Bar;

        /// <summary>
        /// Width of the shared zone at the top of the speed range. With 0.1, UpdatePlayer switches
        /// both sliders to compare mode once the summed normalized speeds reach 1.8.
        /// </summary>
        [SerializeField] private float m_PowerNormalizedOverlap = 0.1f;

        [SerializeField] private Color m_DominationColor = default(Color);
        [SerializeField] private Color m_WeakColor = default(Color);
        [SerializeField] private Color m_StrongColor = default(Color);

        [SerializeField] private VulnerabilityElement m_Player1VulnerabilityElement;
        [SerializeField] private VulnerabilityElement m_Player2VulnerabilityElement;

        [SerializeField] private float m_FadeRealtime = 0.2f;

        private GameController _gameController;
        private PlayerKnight _player1;
        private PlayerKnight _player2;

        private void Start ()
        {
            _gameController = this.Locate<GameController>();
        }

        private void Update ()
        {
            UpdatePlayer(m_Player1Slider, m_Player1VulnerabilityElement, _player1, _player2);
            UpdatePlayer(m_Player2Slider, m_Player2VulnerabilityElement, _player2, _player1);

            CheckPlayerColor(_player1, m_Player1Bar);
            CheckPlayerColor(_player2, m_Player2Bar);
        }

        /// <summary>
        /// Weak takes precedence: a player below strong speed gets the weak colour even if the
        /// controller predicts a win. Domination is only checked for strong players.
        /// </summary>
        private void CheckPlayerColor (PlayerKnight player, Image bar)
        {
            if (!player.IsStrong)
            {
                MoveBarToColor(bar, m_WeakColor);
                return;
            }

            if (_gameController.PlayerWillWin(player))
            {
                MoveBarToColor(bar, m_DominationColor);
                return;
            }

            MoveBarToColor(bar, m_StrongColor);
        }

        private void MoveBarToColor (Image bar, Color c)
        {
            // Eases rather than snaps. Each frame covers deltaTime*10 of the remaining gap, e.g.
            // about a sixth at 60 fps, so colour changes fade in over a few tenths of a second.
            bar.color = Color.Lerp(bar.color, c, Time.deltaTime*10f);
        }

        private void UpdatePlayer (Slider slider, VulnerabilityElement vulnerability, PlayerKnight player, PlayerKnight opponent)
        {
            vulnerability.SetProgress(player.VulnerabilityNormalized);
            
            // Near max speed both sliders would sit close to 1 and look alike, so past the
            // threshold the value is recentred on 0.9 and scaled by the speed difference. Example
            // with overlap 0.1: speeds 0.95 and 0.9 sum to 1.85, which is over 1.8, giving
            // 0.9+0.05*0.2=0.91 for this player and 0.89 for the opponent.
            if (opponent.SpeedNormalized + player.SpeedNormalized < 2f - m_PowerNormalizedOverlap * 2f)
            {
                slider.value = player.SpeedNormalized;
            }
            else
            {
                slider.value = 0.9f + (player.SpeedNormalized - opponent.SpeedNormalized) * 0.2f;
            }
        }

        /// <summary>
        /// Sets the pair that every later Update dereferences, so it must run before the dialog is
        /// active. It then activates the object and switches both vulnerability elements on.
        /// </summary>
        public void Show (PlayerKnight player1, PlayerKnight player2)
        {
            _player1 = player1;
            _player2 = player2;

            gameObject.SetActive(true);

            m_Player1VulnerabilityElement.SetOn();
            m_Player2VulnerabilityElement.SetOn();
        }

        public void Hide ()
        {
            gameObject.SetActive(false);
        }
    }
}
