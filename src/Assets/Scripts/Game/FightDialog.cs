/*
 * Runs the pre-fight ready check. Show restarts the dialog and lance animations and clears both
 * ready flags, then Update watches each player's key and readies that player once. Readying plays
 * the lance's ready trigger and notifies the GameController, found in Start along with the
 * PoolManager. ShowFight switches the dialog to its fight animation, hides both lances and plays
 * the fight sound through a pooled source that is recycled when it stops. ShowSolo is Show plus an
 * automatic ready for player B.
 */
using UnityEngine;
using System.Collections;
using PelviVio.Pooling;

namespace Game
{
    public class FightDialog : LocatorBehaviour 
    {
        [SerializeField] private Animator m_DialogAnimator;
        [SerializeField] private Animator m_LeftLanceAnimator;
        [SerializeField] private Animator m_RightLanceAnimator;

        [SerializeField] private AudioSource m_FightSource;

        [SerializeField] private KeyCode m_PlayerAKey;
        [SerializeField] private KeyCode m_PlayerBKey;

        private GameController _controller;
        private PoolManager _pool;

        private bool _playerAReady;
        private bool _playerBReady;

        private static readonly int _FightHash = Animator.StringToHash("Fight");
        private static readonly int _Ready = Animator.StringToHash("ready");

        private void Start ()
        {
            _controller = this.Locate<GameController>();
            _pool = this.Locate<PoolManager>();
        }

        private void Update ()
        {
            // The ready flag makes each key count once per Show. Further presses are ignored until
            // Show clears the flags.
            if (!_playerAReady && Input.GetKeyDown(m_PlayerAKey))
            {
                ReadyPlayerA();
            }

            if (!_playerBReady && Input.GetKeyDown(m_PlayerBKey))
            {
                ReadyPlayerB();
            }
        }

        public void Show () 
        {
            _playerAReady = false;
            _playerBReady = false;

            // Deactivating and then reactivating the three objects restarts their animators from
            // their initial state, so a repeated Show replays the intro instead of resuming it.
            m_DialogAnimator.gameObject.SetActive(false);
            m_LeftLanceAnimator.gameObject.SetActive(false);
            m_RightLanceAnimator.gameObject.SetActive(false);

            m_DialogAnimator.gameObject.SetActive(true);
            m_LeftLanceAnimator.gameObject.SetActive(true);
            m_RightLanceAnimator.gameObject.SetActive(true);
        }

        public void Hide ()
        {
            gameObject.SetActive(false);
        }

        public void ShowFight ()
        {
            m_DialogAnimator.SetTrigger(_FightHash);
            m_LeftLanceAnimator.gameObject.SetActive(false);
            m_RightLanceAnimator.gameObject.SetActive(false);

            StartCoroutine(PlayAndCleanup(m_FightSource));
        }

        public void ReadyPlayerA ()
        {
            _playerAReady = true;
            m_LeftLanceAnimator.SetTrigger(_Ready);
            _controller.ReadyPlayerA();
        }

        public void ReadyPlayerB ()
        {
            _playerBReady = true;
            m_RightLanceAnimator.SetTrigger(_Ready);
            _controller.ReadyPlayerB();
        }

        /// <summary>
        /// Spawns a pooled copy of the prefab, checks it once per frame until it stops playing,
        /// then returns it to the pool. A source that is not playing when spawned is recycled in
        /// the same frame.
        /// </summary>
        private IEnumerator PlayAndCleanup (AudioSource prefab)
        {
            var source = _pool.Spawn<AudioSource>(prefab);

            while (source.isPlaying)
            {
                yield return null;
            }

            _pool.Recycle<AudioSource>(source);
        }

        /// <summary>
        /// Player B is readied on the spot, leaving only player A's key to press.
        /// </summary>
        public void ShowSolo ()
        {
            Show();
            ReadyPlayerB();
        }
    }
}
