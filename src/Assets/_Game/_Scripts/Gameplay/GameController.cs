/*
 * Runs a two-knight joust. At start it spawns both knights from one pooled prefab, wires their
 * acceleration and body-hit events, and shows the title screen. Rounds begin once both players
 * ready up. Each frame, Update drives the audio from the predicted time to contact, freezes input
 * and slows time as the knights close, and ends the round once they have passed each other. Body
 * hits decide one winner per round from guard, vulnerability and speed, and PlayerWillWin predicts
 * the same outcome. Ending a round schedules the results and ready prompts by Invoke, while
 * coroutines crossfade the crowd loops and ramp Time.timeScale.
 */
using UnityEngine;
using System.Collections.Generic;
using PelviVio.Pooling;
using PelviVio.Debug;
using System.Collections;
using System.Linq;
using UnityEngine.Audio;
using PelviVio.Extensions;

namespace Game
{
    public class GameController : LocatorBehaviour
    {
        [SerializeField]
        private KeyCode m_Player1Key;
        [SerializeField]
        private KeyCode m_Player2Key;

        [SerializeField]
        private PlayerKnight m_PlayerPrefab;

        [SerializeField]
        private AudioSource m_AmbientLoopPrefab;
        [SerializeField]
        private AudioSource m_AmbientScreamLoopPrefab;
        [SerializeField]
        private AudioSource m_BuildupOneShotPrefab;
        [SerializeField]
        private AudioSource m_DupstepOneShotPrefab;

        /// <summary>
        /// Each knight starts this far from zero on its own side, so the default 30 gives a 60-unit
        /// gap.
        /// </summary>
        [SerializeField]
        private float m_StartDistance = 30f;
        [SerializeField]
        private float m_ImpactForce;
        [SerializeField]
        private float m_ImpactRadius;
        [SerializeField]
        private float m_StrongSpeed;

        /// <summary>
        /// A normalized target speed above 1 minus this value lowers the opponent's cap; see the
        /// acceleration handlers.
        /// </summary>
        [SerializeField]
        private float m_NormalizedSpeedOverlap = 0.2f;

        /// <summary>
        /// Predicted seconds to contact (distance over closing speed) below which the buildup sting
        /// starts.
        /// </summary>
        [SerializeField]
        private float m_BuildupTimeLead = 5.8f;

        [SerializeField]
        private AudioMixerSnapshot m_NormalSnapshot;
        [SerializeField]
        private AudioMixerSnapshot m_SlowTimeSnapshot;

        private FightDialog _fightDialog;
        private InputPromptDialog _inputDialog;
        private RoundOverDialog _roundOverDialog;
        private TitleDialog _titleDialog;
        private PukeController _pukes;

        private AudioSource _ambientLoop;
        
        private BreakdownDialog _breakdownDialog;

        private bool _playing;
        private PoolManager _pool;
        private CameraSetup _camera;
        private PlayerKnight _player1;
        private PlayerKnight _player2;
        private BattleDialog _battleDialog;
        private AudioSource _crowdLoop;
        private AudioSource _buildupOneShot;
        private AudioSource _dubstepOneShot;
        /// <summary>
        /// Handle of the running time-scale ramp, kept so a new ramp can stop the old one.
        /// </summary>
        private Coroutine _timescaleRoutine;

        private bool _buildUpPlayed;
        private bool _dubstepPlayed;

        /// <summary>
        /// Set by the first decisive hit, so later hits in the same round are ignored.
        /// </summary>
        private bool _damageDoneThisRound;
        /// <summary>
        /// Stops Update's per-frame checks from EndRound until the next BeginRound clears it.
        /// </summary>
        private bool _roundComplete;
        private bool _playerAReady;
        private bool _playerBReady;

        /// <summary>
        /// True when player1, who runs left to right, won; derived from which knight was damaged.
        /// </summary>
        private bool _leftPlayerWon;
        /// <summary>
        /// Knight that wins an exact speed tie, picked at random each round.
        /// </summary>
        private PlayerKnight _tieWinner;

        private bool _isDraw;

        /// <summary>
        /// Handle of the ambient crowd loop, stopped when the buildup starts and restarted after
        /// the round.
        /// </summary>
        private Coroutine _crowdLoopRoutine;

        /// <summary>
        /// Adds both knights' Speed values; Update divides the distance by this to estimate the
        /// time to contact.
        /// </summary>
        public float PlayerClosingSpeed { get { return _player1.Speed + _player2.Speed; } }
        /// <summary>
        /// Positive while player2 is still to the right of player1, e.g. 60 at the start with the
        /// default distance.
        /// </summary>
        public float PlayerDistance { get { return _player2.Position - _player1.Position; } }

        public bool IsSolo { get; set; }

        void Start()
        {
            _pool = Locate<PoolManager>();
            _camera = Locate<CameraSetup>();
            _camera.EnableTitleCameras();
            _battleDialog = Locate<BattleDialog>();
            
            _fightDialog = Locate<FightDialog>();
            _inputDialog = Locate<InputPromptDialog>();
            _roundOverDialog = Locate<RoundOverDialog>();
            _titleDialog = Locate<TitleDialog>();
            _pukes = Locate<PukeController>();

            _breakdownDialog = Locate<BreakdownDialog>();

            // Both knights come from the same pooled prefab and each gets its own key; input and
            // AI stay off until BeginRound.
            _player1 = _pool.Spawn<PlayerKnight>(m_PlayerPrefab);
            _player1.GetComponent<PlayerInput>().Initialize(m_Player1Key);
            _player1.GetComponent<PlayerInput>().enabled = false;
            _player1.GetComponent<PlayerAI>().enabled = false;
            _player1.OnAccelerate += Player1OnAccelerate;
            _player1.OnBodyHit += PlayerOnBodyHitHandler;

            _player2 = _pool.Spawn<PlayerKnight>(m_PlayerPrefab);
            _player2.GetComponent<PlayerInput>().Initialize(m_Player2Key);
            _player2.GetComponent<PlayerInput>().enabled = false;
            _player2.GetComponent<PlayerAI>().enabled = false;
            _player2.OnAccelerate += Player2OnAccelerate;
            _player2.OnBodyHit += PlayerOnBodyHitHandler;

            // Each AI is given its opponent, which needs both knights spawned first.
            _player1.GetComponent<PlayerAI>().Initialize(_player2);
            _player2.GetComponent<PlayerAI>().Initialize(_player1);

            _camera.SetTargets(_player1, _player2);

            _camera.ResetFollows();

            _crowdLoopRoutine = StartCoroutine(CrowdLoopRoutine(m_AmbientLoopPrefab));

            PrepareGame();

            _battleDialog.Hide();
            _breakdownDialog.Hide();
            _fightDialog.Hide();
            _roundOverDialog.Hide();
            _inputDialog.Hide();

            _titleDialog.Show();

            _inputDialog.Player1Input.ShowReadyUp = true;
            _inputDialog.Player2Input.ShowReadyUp = true;
        }

        /// <summary>
        /// Nothing happens in a draw or once a hit has already counted. A guarded opponent beats a
        /// vulnerable knight outright. When both are guarded or both are vulnerable, the faster
        /// opponent wins, and an equal speed goes to this round's _tieWinner. Any other combination
        /// leaves the struck knight undamaged.
        /// </summary>
        private void PlayerOnBodyHitHandler(PlayerKnight player, BodyPart bodyPart, Vector3 impactPoint)
        {
            if (_isDraw || _damageDoneThisRound)
            {
                return;
            }

            var other = GetOtherPlayerKnight(player); ;
            var otherSpeed = other.Speed;

            if (other.IsGuarded && player.IsVulnerable)
            {
                DamagePlayerAndSetWon(player, bodyPart, impactPoint, otherSpeed);
            }

            if (other.IsGuarded && player.IsGuarded
                || other.IsVulnerable && player.IsVulnerable)
            {
                if (otherSpeed > player.Speed || (otherSpeed == player.Speed && other == _tieWinner))
                {
                    DamagePlayerAndSetWon(player, bodyPart, impactPoint, otherSpeed);
                }
            }

        }

        /// <summary>
        /// Damages and unseats the struck knight using the opponent's speed, then records the other
        /// side as winner: a hit on player1 means the right-hand player won.
        /// </summary>
        private void DamagePlayerAndSetWon(PlayerKnight player, BodyPart bodyPart, Vector3 impactPoint, float otherSpeed)
        {
            player.DamageBodyPart(bodyPart);
            player.DemountKnight(impactPoint, m_ImpactRadius, otherSpeed);

            if (player == _player1)
            {
                _leftPlayerWon = false;
            }
            else
            {
                _leftPlayerWon = true;
            }

            _damageDoneThisRound = true;
        }

        void Update()
        {
            if (_roundComplete)
            {
                return;
            }

            // Starts the buildup once time to contact drops under the lead, e.g. 50 units at a
            // closing speed of 10 gives 5 s, under the default 5.8. A zero closing speed with a
            // positive gap divides to infinity, so the check stays false.
            if (!_buildUpPlayed && PlayerDistance / PlayerClosingSpeed < m_BuildupTimeLead)
            {
                _buildupOneShot = _pool.Spawn<AudioSource>(m_BuildupOneShotPrefab);

                StartCoroutine(FadeIn(0.5f, _buildupOneShot));
                // Crossfades from the ambient crowd into the buildup and stops the loop routine so
                // it spawns no further loop copies.
                StartCoroutine(FadeOut(0.5f, _crowdLoop));
                StopCoroutine(_crowdLoopRoutine);

                _buildUpPlayed = true;
            }

            // At 16 units the outcome is fixed: input is frozen and the prompt hidden before the
            // draw check.
            if (!_dubstepPlayed && PlayerDistance < 16f)
            {
                BlockInput();
                _inputDialog.Hide();

                // if neither player is strong, it's a draw
                if (!_player1.IsStrong && !_player2.IsStrong)
                {
                    _isDraw = true;
                }
                else // setup for the dubstep :D !!
                {
                    // With at least one strong knight, the buildup stops, the dubstep one-shot
                    // plays, time drops to 0.1 at once and the mixer switches to the slow-time
                    // snapshot.
                    _buildupOneShot.Stop();

                    _dubstepOneShot = _pool.Spawn<AudioSource>(m_DupstepOneShotPrefab);

                    SetTimeScale(0.1f, 0f);
                    m_SlowTimeSnapshot.TransitionTo(0f);
                }

                _dubstepPlayed = true;
            }

            // Player1 moves left to right, so this holds once it is more than one unit past
            // player2; EndRound sets _roundComplete, so this fires once per round.
            if( _player1.Position - _player2.Position > 1f )
            {
                EndRound();
            }
        }

        /// <summary>
        /// Loops the clip without a gap by crossfading. 1.5 s before a copy ends, it fades that
        /// copy out over 1 s and starts a fresh pooled copy fading in. _crowdLoop always points at
        /// the newest copy, which Update fades out when the buildup starts. Runs until stopped by
        /// its handle.
        /// </summary>
        IEnumerator CrowdLoopRoutine(AudioSource prefab)
        {
            _crowdLoop = _pool.Spawn<AudioSource>(prefab);
            _crowdLoop.Play();
            while( true )
            {
                while( _crowdLoop.time < _crowdLoop.clip.length - 1.5f )
                {
                    yield return null;
                }

                StartCoroutine(FadeOut(1f, _crowdLoop));

                _crowdLoop = _pool.Spawn<AudioSource>(prefab);
                _crowdLoop.Play();
                StartCoroutine(FadeIn(1f, _crowdLoop));
            }
        }

        /// <summary>
        /// Lowers the volume from 1 toward 0 over the given scaled time, then resets it to 1 before
        /// recycling so a reused pooled source starts at full volume; a null source exits at once.
        /// </summary>
        IEnumerator FadeOut(float time, AudioSource source)
        {
            if( source == null )
            {
                yield break;
            }
            var t = 0f;
            while( t < time )
            {
                t += Time.deltaTime;
                source.volume = 1f - t/time;
                yield return null;
            }
            source.volume = 1f;
            _pool.Recycle<AudioSource>(source);
            
        }

        /// <summary>
        /// Raises the volume linearly toward 1 over the given scaled time; the source keeps playing
        /// afterwards.
        /// </summary>
        IEnumerator FadeIn(float time, AudioSource source)
        {
            var t = 0f;
            while( t < time )
            {
                t += Time.deltaTime;
                source.volume = t / time;
                yield return null;
            }
        }

        /// <summary>
        /// Caps player2's target so the two normalized targets sum to at most 2 minus the overlap.
        /// With overlap 0.2, player1 at 1.0 caps player2 at 0.8, at 0.9 the cap is 0.9, and at or
        /// below 0.8 nothing changes. Mathf.Min only ever lowers player2's value.
        /// </summary>
        private void Player1OnAccelerate(PlayerKnight player)
        {
            if( player.TargetSpeedNormalized > 1f - m_NormalizedSpeedOverlap )
            {
                _player2.TargetSpeedNormalized = Mathf.Min(_player2.TargetSpeedNormalized, 1f - (_player1.TargetSpeedNormalized - (1f - m_NormalizedSpeedOverlap)));
            }
        }

        /// <summary>
        /// Same cap as above with the roles swapped.
        /// </summary>
        private void Player2OnAccelerate(PlayerKnight player)
        {
            if (player.TargetSpeedNormalized > 1f - m_NormalizedSpeedOverlap)
            {
                _player1.TargetSpeedNormalized = Mathf.Min(_player1.TargetSpeedNormalized, 1f - (_player2.TargetSpeedNormalized - (1f - m_NormalizedSpeedOverlap)));
            }
        }

        /// <summary>
        /// Any argument that is not player1, null included, maps to player1.
        /// </summary>
        public PlayerKnight GetOtherPlayerKnight(PlayerKnight player)
        {
            if ( player == _player1 )
            {
                return _player2;
            }
            return _player1;
        }

        /// <summary>
        /// Places the knights symmetrically about zero and recentres the camera.
        /// </summary>
        public void PrepareGame()
        {
            _player1.Position = -m_StartDistance;
            _player2.Position = m_StartDistance;

            _camera.ResetFollows();
        }

        /// <summary>
        /// Invoked by name from the ready handlers. Resets the per-round flags before input is
        /// re-enabled, restores normal time instantly and starts both runs. In solo mode player2 is
        /// driven by its AI instead of keyboard input.
        /// </summary>
        private void BeginRound()
        {
            _camera.EnableGameCameras();

            SetTimeScale(1f, 0f);
            _playing = true;

            _damageDoneThisRound = false;
            _buildUpPlayed = false;
            _dubstepPlayed = false;
            _roundComplete = false;
            _playerAReady = false;
            _playerBReady = false;

            _player1.BeginRun(MovementDirection.LeftToRight, m_StartDistance, m_StrongSpeed);
            _player2.BeginRun(MovementDirection.RightToLeft, m_StartDistance, m_StrongSpeed);
                        
            _battleDialog.Show(_player1, _player2);
            _fightDialog.ShowFight();

            _camera.ResetFollows();

            _pukes.EnablePukes = false;

            _isDraw = false;
            // Random.value lies in [0,1], so each knight takes ties about half the time.
            _tieWinner = Random.value > 0.5f ? _player1 : _player2;

            _player1.GetComponent<PlayerInput>().enabled = true;
            _player2.GetComponent<PlayerInput>().enabled = !IsSolo;
            _player2.GetComponent<PlayerAI>().enabled = IsSolo;
        }


        /// <summary>
        /// Locks both knights and turns off input and AI on both; BeginRound turns the relevant
        /// ones back on.
        /// </summary>
        private void BlockInput()
        {
            _playing = false;
            _player1.LockInput();
            _player2.LockInput();

            _player1.GetComponent<PlayerInput>().enabled = false;
            _player1.GetComponent<PlayerAI>().enabled = false;
            _player2.GetComponent<PlayerInput>().enabled = false;
            _player2.GetComponent<PlayerAI>().enabled = false;
        }

        /// <summary>
        /// A decisive round restores time over one real second, returns the mixer to normal, fades
        /// the dubstep, plays the screaming crowd and enables pukes. A draw only restarts the
        /// ambient loop that the buildup stopped. Invoke waits in scaled time and finds the methods
        /// by name, so those names must match these strings.
        /// </summary>
        private void EndRound()
        {
            _roundComplete = true;

            _player1.EndRun();
            _player2.EndRun();

            _battleDialog.Hide();

            if (!_isDraw)
            {
                SetTimeScale(1f, 1f);
                m_NormalSnapshot.TransitionTo(1f);
                StartCoroutine(FadeOut(1f, _dubstepOneShot));
                StartCoroutine(ScreamCrowdRoutine());
                _pukes.EnablePukes = true;
            }
            else
            {
                _crowdLoopRoutine = StartCoroutine(CrowdLoopRoutine(m_AmbientLoopPrefab));
            }

            Invoke("ResultsPage", 4f);
            Invoke("ShowInput", 6f);
        }

        /// <summary>
        /// Plays the scream loop once. 1.5 s before its end, it fades out over 0.5 s and hands back
        /// to the ambient loop, storing the new handle so the next buildup can stop it.
        /// </summary>
        IEnumerator ScreamCrowdRoutine()
        {
            _crowdLoop = _pool.Spawn<AudioSource>(m_AmbientScreamLoopPrefab);
            _crowdLoop.Play();
            while (_crowdLoop.time < _crowdLoop.clip.length - 1.5f)
            {
                yield return null;
            }

            StartCoroutine(FadeOut(0.5f, _crowdLoop));

            _crowdLoopRoutine = StartCoroutine(CrowdLoopRoutine(m_AmbientLoopPrefab));
        }

        /// <summary>
        /// Shown 4 s after the round ends; a draw gets its own screen.
        /// </summary>
        private void ResultsPage()
        {
            if (!_isDraw)
            {
                _roundOverDialog.Show(_leftPlayerWon);
            }
            else
            {
                _roundOverDialog.ShowDraw();
            }
        }

        /// <summary>
        /// Shown after the results. Both branches re-arm the ready prompts that the ready handlers
        /// clear, using solo or versus dialogs.
        /// </summary>
        private void ShowInput()
        {
            if(IsSolo)
            {
                _inputDialog.ShowSolo();

                _inputDialog.Player1Input.ShowReadyUp = true;
                _inputDialog.Player2Input.ShowReadyUp = true;

                _fightDialog.ShowSolo();
            }
            else
            {
                _inputDialog.Show();

                _inputDialog.Player1Input.ShowReadyUp = true;
                _inputDialog.Player2Input.ShowReadyUp = true;

                _fightDialog.Show();
            }
        }

        // no check for same value!
        private void SetTimeScale(float value, float realTime)
        {
            // Any running ramp is stopped first so two ramps never write Time.timeScale at once. A
            // zero duration sets the scale immediately, and the routine started afterwards exits
            // without looping.
            StopTimeScaleRoutine();

            if (realTime == 0f)
            {
                Time.timeScale = value;
            }

            _timescaleRoutine = StartCoroutine(SetTimeScaleRoutine(value, realTime));
        }

        /// <summary>
        /// Interpolates from the scale current at start, using unscaled time because scaled delta
        /// would shrink with the scale itself. From 0.1 to 1 over 1 s, the halfway point gives
        /// 0.55. LerpAngle matches a plain lerp here because the two values differ by less than
        /// 180.
        /// </summary>
        private IEnumerator SetTimeScaleRoutine(float value, float realTime)
        {
            var startScale = Time.timeScale;
            var time = 0f;
            while (time < realTime)
            {
                time = Mathf.Min(time + Time.unscaledDeltaTime, realTime);
                Time.timeScale = Mathf.LerpAngle(startScale, value, time / realTime);

                yield return null;
            }
        }

        private void StopTimeScaleRoutine()
        {
            if (_timescaleRoutine != null)
            {
                StopCoroutine(_timescaleRoutine);
            }
        }

        /// <summary>
        /// Each ready call marks its side and clears its prompt; whichever side readies second
        /// hides the results and schedules BeginRound one second later.
        /// </summary>
        public void ReadyPlayerA()
        {
            _playerAReady = true;
            _inputDialog.Player1Input.ShowReadyUp = false;

            if (_playerBReady)
            {
                _roundOverDialog.Hide();
                Invoke("BeginRound", 1f);
            }
        }

        public void ReadyPlayerB()
        {
            _playerBReady = true;
            _inputDialog.Player2Input.ShowReadyUp = false;

            if (_playerAReady)
            {
                _roundOverDialog.Hide();
                Invoke("BeginRound", 1f);
            }
        }

        /// <summary>
        /// Predicts the body-hit outcome without changing state. A knight that is not strong never
        /// wins. Otherwise it loses when it is vulnerable against a guarded opponent, or when both
        /// share a guard state and the opponent is faster or holds the tie. It wins in every other
        /// case, including guarded against a vulnerable opponent.
        /// </summary>
        public bool PlayerWillWin( PlayerKnight player )
        {
            if( ! player.IsStrong )
            {
                return false;
            }

            var other = GetOtherPlayerKnight(player); ;
            var otherSpeed = other.Speed;

            if(other.IsGuarded && player.IsVulnerable)
            {
                return false;
            }

            if (other.IsGuarded && player.IsGuarded
                || other.IsVulnerable && player.IsVulnerable)
            {
                if (otherSpeed > player.Speed || (otherSpeed == player.Speed && other == _tieWinner))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
