/*
 * Drives one mounted knight. Awake spawns pooled horse, knight and lance models, and Update moves
 * the rider along x at a speed that chases a target speed raised by taps. A vulnerability value
 * drops to zero on each tap and refills after a delay. BeginRun and EndRun bracket a charge, and
 * OnTap only accelerates between them while input is unlocked. Hits reported by the knight model
 * are forwarded once per run through OnBodyHit, and callers then apply DamageBodyPart or
 * DemountKnight, which draw per-region DamageInfo entries from pools that shrink as parts are
 * lost.
 */
using UnityEngine;
using System.Collections.Generic;
using PelviVio.Extensions;
using PelviVio.Pooling;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// Describes one removable body part: Body meshes are hidden and Stump meshes shown when it is
    /// lost, and the Gore prefab is spawned under Anchor.
    /// </summary>
    [System.Serializable]
    public struct DamageInfo
    {
        public Transform Anchor;
        public GameObject Gore;
        public SkinnedMeshRenderer[] Body;
        public SkinnedMeshRenderer[] Stump;

        /// <summary>
        /// Compares by reference, including the two arrays. A copy whose Gore was swapped for the
        /// default therefore no longer equals its source, so in DamageBodyPart a default-gore copy
        /// of the special damage takes the else branch.
        /// </summary>
        public static bool operator ==(DamageInfo a, DamageInfo b)
        {
            return 
                a.Anchor == b.Anchor &&
                a.Gore == b.Gore &&
                a.Body == b.Body &&
                a.Stump == b.Stump;
        }

        public static bool operator !=(DamageInfo a, DamageInfo b)
        {
            return !(a == b);
        }
    }

    public class PlayerKnight : LocatorBehaviour 
    {
        public event UnityAction<PlayerKnight> OnAccelerate;
        public event UnityAction<PlayerKnight, BodyPart, Vector3> OnBodyHit;

        /// <summary>
        /// Reads and writes only the x coordinate; y and z are kept. BeginRun uses it to place the
        /// rider on the start line.
        /// </summary>
        public float Position 
        {
            get { return _transform.position.x;}
            set
            { 
                Vector3 pos = _transform.position;
                pos.x = value;
                _transform.position = pos;
            }
        }

        /// <summary>
        /// A counter rather than a flag: each LockInput adds one, and only BeginRun clears it.
        /// </summary>
        public bool IsInputLocked {get{ return _inputLocks > 0; }}

        public float VulnerabilityNormalized { get {return _vulnerability;} }
        /// <summary>
        /// Vulnerable while the meter is below 1. It drops to 0 on each tap and climbs back in
        /// Update.
        /// </summary>
        public bool IsVulnerable { get {return VulnerabilityNormalized < 1;} }
        public bool IsGuarded { get {return !IsVulnerable;} }

        /// <summary>
        /// Speed as a fraction of m_MaxSpeed, and the setter scales back. For example, 0.5 with a
        /// max speed of 12 gives a raw speed of 6.
        /// </summary>
        public float SpeedNormalized
        {
            get{return _speed / m_MaxSpeed;}
            set{_speed = value * m_MaxSpeed;}
        }

        public float Speed { get {return _speed;} }

        public KnightModel Knight { get {return _knight;} }

        [SerializeField] private float m_MinSpeed;
        [SerializeField] private float m_MaxSpeed;
        [SerializeField] private float m_Acceleration;

        [SerializeField] private float m_AccelerationImpulse;
        [SerializeField] private float m_TargetSpeedCooloff;

        [SerializeField] private float m_AmplitudeImpulse;
        [SerializeField] private float m_AmplitudeCooloff;

        [SerializeField] private float m_FrequencyImpulse;
        [SerializeField] private float m_FrequencyCooloff;

        [SerializeField] private float m_VulnerabilityTime;
        [SerializeField] private float m_VulnerabilityDelay;
        [SerializeField] private LayerMask m_ImpactMask = default(LayerMask);

        [SerializeField] private HorseModel m_HorseModelPrefab;
        [SerializeField] private KnightModel m_KnightModelPrefab;
        [SerializeField] private LanceModel m_LanceModelPrefab;
        [SerializeField] private GameObject m_DefaultGore;

        [SerializeField] private AudioSource[] m_ScreamSources;
        [SerializeField] private AudioSource[] m_ImpactSources;

        /// <summary>
        /// Compared against the per-run threshold passed to BeginRun, in raw speed units.
        /// </summary>
        public bool IsStrong { get { return _speed >= _strongSpeed; }}
        private float _strongSpeed;
        
        private PoolManager _pool;
        private HorseModel _horse;

        private KnightModel _knight;
        private LanceModel _lance;

        private Transform _transform;

        private MovementDirection _direction;

        private bool _running;
        private float _speed;
        /// <summary>
        /// The speed the rider eases toward. Taps raise it, and Update lets it decay toward
        /// _minSpeed.
        /// </summary>
        private float _targetSpeed;
        private float _minSpeed;

        private float _lanceAmplitude;
        private float _lanceFrequency;

        private int _inputLocks;

        /// <summary>
        /// Set by the first body hit of a run so that later hits in the same run are not reported.
        /// Cleared in BeginRun.
        /// </summary>
        private bool _damagedThisRound;

        private float _lastTap;
        private float _vulnerability;

        private bool _usedSpecialDamage;

        /// <summary>
        /// One entry per region, chosen for this run in BeginRun and applied by DamageBodyPart.
        /// </summary>
        private DamageInfo _upperDamageInfo;
        private DamageInfo _midDamageInfo;
        private DamageInfo _lowerDamageInfo;

        /// <summary>
        /// Horse neck damage. It is kept outside the mid lists and offered only after every mid
        /// entry has been used.
        /// </summary>
        private DamageInfo _specialDamage;

        /// <summary>
        /// The All lists hold every entry per region. The Available lists start as copies and lose
        /// entries as parts are destroyed.
        /// </summary>
        private List<DamageInfo> _upperDamageAll;
        private List<DamageInfo> _midDamageAll;
        private List<DamageInfo> _lowerDamageAll;

        private List<DamageInfo> _upperDamageAvailable;
        private List<DamageInfo> _midDamageAvailable;
        private List<DamageInfo> _lowerDamageAvailable;

        public float TargetSpeedNormalized { get{ return _targetSpeed / m_MaxSpeed;}set{_targetSpeed = value * m_MaxSpeed;}}

        private List<GameObject> _currentGores;

        /// <summary>
        /// Builds the rig: the horse goes under this transform, the knight on the horse's anchor
        /// and the lance on the knight's anchor. It then fills the damage lists: one upper entry,
        /// two mid entries plus the special neck, and four lower entries. Finally it turns off
        /// physics so animation drives the models.
        /// </summary>
        protected override void Awake ()
        {
            // Init

            base.Awake();

            _transform = GetComponent<Transform>();

            _upperDamageAll = new List<DamageInfo>(5);
            _upperDamageAvailable = new List<DamageInfo>(5);

            _midDamageAll = new List<DamageInfo>(5);
            _midDamageAvailable = new List<DamageInfo>(5);

            _lowerDamageAll = new List<DamageInfo>(5);
            _lowerDamageAvailable = new List<DamageInfo>(5);

            _currentGores = new List<GameObject>(20);

            // Spawn bodies

            _pool = Locate<PoolManager>();

            _horse = _pool.Spawn<HorseModel>(m_HorseModelPrefab);
            _horse.transform.SetParentAndResetLocal(_transform);

            _knight = _pool.Spawn<KnightModel>(m_KnightModelPrefab);
            _knight.transform.SetParentAndResetLocal(_horse.KnightAnchor);
            _knight.OnBodyHit += OnBodyHitHandler;

            _lance = _pool.Spawn<LanceModel>(m_LanceModelPrefab);
            // Keeps the lance from colliding with its own rider's body.
            _lance.IgnoreColliders(_knight.BodyColliders);
            _lance.transform.SetParentAndResetLocal(_knight.LanceAnchor);

            _upperDamageAll.Add(_knight.HeadDamageInfo);

            _midDamageAll.Add(_knight.LeftArmDamageInfo);
            _midDamageAll.Add(_horse.HeadDamageInfo);
            _specialDamage = _horse.NeckDamageInfo;

            _lowerDamageAll.Add(_horse.LeftLegDamageInfo);
            _lowerDamageAll.Add(_horse.RightLegDamageInfo);
            _lowerDamageAll.Add(_knight.LeftLegDamageInfo);
            _lowerDamageAll.Add(_knight.RightLegDamageInfo);

            // Kinematic rigidbodies let the animators move the bodies. DemountKnight switches them
            // to physics.
            _knight.Animator.RigidbodiesEnabled = false;
            _lance.Animator.RigidbodiesEnabled = false;

            // Fills the Available lists from the All lists and restores every mesh to its intact
            // state.
            ResetDamage();
        }

        private void Update ()
        {
            // Speed chases the target at m_Acceleration units per second while the target decays
            // toward _minSpeed, so speed gained from a burst of taps fades once tapping stops.
            // Example: with acceleration 10, speed 4 and target 8, speed is 4.1 after a 0.01 s
            // frame.
            _speed = Mathf.MoveTowards(_speed, _targetSpeed, m_Acceleration * Time.deltaTime);
            _targetSpeed = Mathf.MoveTowards(_targetSpeed, _minSpeed, m_TargetSpeedCooloff * Time.deltaTime);

            _lanceAmplitude = Mathf.MoveTowards(_lanceAmplitude, 0, m_AmplitudeCooloff * Time.deltaTime);
            _lanceFrequency = Mathf.MoveTowards(_lanceFrequency, 0, m_FrequencyCooloff * Time.deltaTime);

            Vector3 newPos = _transform.position;
            // Moves along x by speed times the direction's int value, so the rider heads toward
            // the side opposite its start position.
            newPos.x += _speed*Time.deltaTime*(int)_direction;
            _transform.position = newPos;

            float speedNormalized = _speed / m_MaxSpeed;
            _horse.HorseDust.HoofVolume = SpeedNormalized;
            _horse.Animator.Speed = speedNormalized;
            _knight.Animator.Speed = speedNormalized;

            _lance.Animator.Amplitude = _lanceAmplitude;
            _lance.Animator.Frequency = _lanceFrequency;

            // Refills only once m_VulnerabilityDelay has passed since the last tap, then rises
            // linearly to 1 over m_VulnerabilityTime. With delay 0.5 and time 2, the rider is
            // guarded again 2.5 s after its last tap.
            if (Time.time - _lastTap >= m_VulnerabilityDelay)
            {
                _vulnerability = Mathf.Clamp01(_vulnerability + Time.deltaTime / m_VulnerabilityTime);
            }
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();

            if (_knight != null)
            {
                _knight.OnBodyHit -= OnBodyHitHandler;
            }
        }

        public void OnTap ()
        {
            // Taps do nothing outside BeginRun/EndRun or while any input lock is held.
            if (IsInputLocked || !_running)
            {
                return;
            }

            AccelerateHorse();
        }

        private void OnBodyHitHandler (BodyPart arg, Vector3 impactPoint)
        {
            // Only the first hit per run reaches OnBodyHit listeners. BeginRun re-arms it.
            if (_damagedThisRound)
            {
                return;
            }

            _damagedThisRound = true;

            if (OnBodyHit != null)
            {
                OnBodyHit(this, arg, impactPoint);
            }
        }

        /// <summary>
        /// Applies this run's pre-chosen entry for the part's region and takes it out of the
        /// available pool, so that part is not picked again until the pool is exhausted.
        /// </summary>
        public void DamageBodyPart (BodyPart arg)
        {
            switch (arg.Type)
            {
                case BodyPartType.Upper:

                    ApplyDamageInfo(_upperDamageInfo);
                    _upperDamageAvailable.Remove(_upperDamageInfo);

                    break;

                case BodyPartType.Mid:

                    ApplyDamageInfo(_midDamageInfo);

                    // The special neck damage is not in _midDamageAvailable, so it is marked used
                    // instead of removed. A default-gore copy of it differs from _specialDamage
                    // and falls through to Remove, which finds no match.
                    if (_midDamageInfo == _specialDamage)
                    {
                        _usedSpecialDamage = true;
                    }
                    else
                    {
                        _midDamageAvailable.Remove(_midDamageInfo);
                    }

                    break;

                case BodyPartType.Lower:

                    ApplyDamageInfo(_lowerDamageInfo);
                    _lowerDamageAvailable.Remove(_lowerDamageInfo);

                    break;
            }
        }

        /// <summary>
        /// Turns the knight and lance into free physics bodies and plays a random scream and a
        /// random impact sound. Every rigidbody on m_ImpactMask within impactRadius of the hit then
        /// gets the same velocity change of size force, pointing opposite to this rider's travel.
        /// </summary>
        public void DemountKnight (Vector3 impactPoint, float impactRadius, float force)
        {
            _knight.transform.SetParent(null);
            _knight.Animator.AnimatorEnabled = false;
            _knight.Animator.RigidbodiesEnabled = true;

            _lance.transform.SetParent(null);
            _lance.Animator.AnimatorEnabled = false;
            _lance.Animator.RigidbodiesEnabled = true;

            StartCoroutine(PlayAndCleanup(m_ScreamSources.Random()));
            StartCoroutine(PlayAndCleanup(m_ImpactSources.Random()));

            var colliders = Physics.OverlapSphere(impactPoint, impactRadius, m_ImpactMask.value);
            foreach (var c in colliders)
            {
                var rb = c.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    Vector3 dir = rb.position - impactPoint;
                    float pct = dir.magnitude / impactRadius;

                    // Vector3.left times the direction points back along the rider's travel, since
                    // Update moves it along +x times the direction.
                    Vector3 flingDirection = Vector3.left * (int)_direction;
                
                    rb.AddForce(flingDirection * force, ForceMode.VelocityChange);
                }
            }
        }

        /// <summary>
        /// Hides the intact meshes, shows the stump and spawns the gore at the part's anchor. The
        /// gore is recorded so ResetDamage can recycle it.
        /// </summary>
        private void ApplyDamageInfo (DamageInfo damageInfo)
        {
            for (int i = 0; i < damageInfo.Body.Length; i++)
            {
                var body = damageInfo.Body[i];
                body.enabled = false;
            }

            for (int i = 0; i < damageInfo.Stump.Length; i++)
            {
                var stump = damageInfo.Stump[i];
                stump.enabled = true;
            }

            var gore = _pool.Spawn(damageInfo.Gore);
            gore.transform.SetParentAndResetLocal(damageInfo.Anchor);

            var goreBehaviour = gore.GetComponent<GoreBehaviour>();
            if (goreBehaviour != null)
            {
                // Gore is released backward relative to travel, the same vector DemountKnight uses
                // for knock-back.
                goreBehaviour.ReleaseTheGore(Vector3.left * (int)_direction);
            }

            _currentGores.Add(gore);
        }

        /// <summary>
        /// Prepares a new charge and is ignored if one is already running. It places, rotates and
        /// re-arms the rider, puts the knight and lance back on their anchors under animation, and
        /// picks this run's damage entries.
        /// </summary>
        public void BeginRun (MovementDirection direction, float startDistance, float strongSpeed)
        {
            if (_running)
            {
                return;
            }

            Vector3 origin = _transform.position;
            // Offsets riders in depth by direction, so riders heading opposite ways use separate
            // lanes. For example, an int direction of -1 gives z = -0.4.
            origin.z = 0.4f*(int)direction;
            _transform.position = origin;

            // Starts on the opposite side of x = 0 from where it is heading. With an int direction
            // of 1 and startDistance 20, the rider begins at x = -20 and moves toward +x.
            Position = -(int)direction * startDistance;

            _damagedThisRound = false;

            // A yaw of 90 degrees times the direction faces the model along its travel.
            _transform.rotation = Quaternion.Euler(0, 90 * (int)direction, 0);

            _inputLocks = 0;

            _direction = direction;
            _running = true;

            _targetSpeed = m_MinSpeed;
            _minSpeed = m_MinSpeed;

            // Starts fully guarded; the first tap exposes the rider.
            _vulnerability = 1;

            _strongSpeed = strongSpeed;

            _knight.transform.SetParentAndResetLocal(_horse.KnightAnchor);
            _knight.Animator.AnimatorEnabled = true;
            _knight.Animator.RigidbodiesEnabled = false;

            _lance.transform.SetParentAndResetLocal(_knight.LanceAnchor);
            _lance.Animator.AnimatorEnabled = true;
            _lance.Animator.RigidbodiesEnabled = false;

            _upperDamageInfo = GetRandomDamageInfoForBodyPart(BodyPartType.Upper);
            _midDamageInfo = GetRandomDamageInfoForBodyPart(BodyPartType.Mid);
            _lowerDamageInfo = GetRandomDamageInfoForBodyPart(BodyPartType.Lower);
        }

        /// <summary>
        /// Stops accepting taps and sets both the target and the floor to zero. Update then slows
        /// the rider to a stop at m_Acceleration rather than halting it at once.
        /// </summary>
        public void EndRun ()
        {
            if (!_running)
            {
                return;
            }

            _running = false;
            _targetSpeed = 0f;
            _minSpeed = 0f;
        }

        /// <summary>
        /// Recycles all spawned gore and refills each Available list from its All list. It restores
        /// the meshes of every entry, including the special neck damage.
        /// </summary>
        private void ResetDamage ()
        {
            for (int i = 0; i < _currentGores.Count; i++)
            {
                var gore = _currentGores[i];
                _pool.Recycle(gore);
            }

            _currentGores.Clear();

            _upperDamageAvailable.Clear();
            _midDamageAvailable.Clear();
            _lowerDamageAvailable.Clear();

            _upperDamageAvailable.AddRange(_upperDamageAll);
            _midDamageAvailable.AddRange(_midDamageAll);
            _lowerDamageAvailable.AddRange(_lowerDamageAll);

            _usedSpecialDamage = false;
            ResetDamageForInfo(_specialDamage);

            for (int i = 0; i < _upperDamageAvailable.Count; i++)
            {
                var info = _upperDamageAvailable[i];
                ResetDamageForInfo(info);
            }

            for (int i = 0; i < _midDamageAvailable.Count; i++)
            {
                var info = _midDamageAvailable[i];
                ResetDamageForInfo(info);
            }

            for (int i = 0; i < _lowerDamageAvailable.Count; i++)
            {
                var info = _lowerDamageAvailable[i];
                ResetDamageForInfo(info);
            }
        }

        private void ResetDamageForInfo (DamageInfo info)
        {
            for (int i = 0; i < info.Body.Length; i++)
            {
                var body = info.Body[i];
                body.enabled = true;
            }

            for (int i = 0; i < info.Stump.Length; i++)
            {
                var stump = info.Stump[i];
                stump.enabled = false;
            }
        }

        private void AccelerateHorse ()
        {
            // Each tap raises the target by m_AccelerationImpulse, capped at m_MaxSpeed, and
            // raises lance wobble within 0..1. Vulnerability drops to 0, and the delay before it
            // refills restarts.
            _targetSpeed = Mathf.Clamp(_targetSpeed + m_AccelerationImpulse, 0f, m_MaxSpeed);
            _lanceAmplitude = Mathf.Clamp01(_lanceAmplitude + m_AmplitudeImpulse);
            _lanceFrequency = Mathf.Clamp01(_lanceFrequency + m_FrequencyImpulse);
            _vulnerability = 0f;
            _lastTap = Time.time;

            if (OnAccelerate != null)
            {
                OnAccelerate(this);
            }
        }

        public void LockInput ()
        {
            _inputLocks++;
        }

        /// <summary>
        /// Returns a random still-available entry for the region. Once a region is exhausted, it
        /// returns a random entry from the full list with its gore replaced by m_DefaultGore.
        /// Example: the single upper entry is the head with its own gore at first, then a head copy
        /// with default gore. For Mid, the special neck damage is offered once with its own gore
        /// before its default-gore copy is used.
        /// </summary>
        private DamageInfo GetRandomDamageInfoForBodyPart (BodyPartType partType)
        {
            switch (partType)
            {
                case BodyPartType.Upper:
                    if (_upperDamageAvailable.Count == 0)
                    {
                        var damageInfo = _upperDamageAll.Random();
                        damageInfo.Gore = m_DefaultGore;
                        return damageInfo;
                    }
                    
                    return _upperDamageAvailable.Random();
                    
                case BodyPartType.Mid:
                    if (_midDamageAvailable.Count == 0)
                    {
                        if (!_usedSpecialDamage)
                        {
                            return _specialDamage;
                        }
                        
                        var damageInfo = _specialDamage;
                        damageInfo.Gore = m_DefaultGore;
                        return damageInfo;
                    }
                    
                    return _midDamageAvailable.Random();
                    
                case BodyPartType.Lower:
                    if (_lowerDamageAvailable.Count == 0)
                    {
                        var damageInfo = _lowerDamageAll.Random();
                        damageInfo.Gore = m_DefaultGore;
                        return damageInfo;
                    }
                    
                    return _lowerDamageAvailable.Random();
            }

            return default (DamageInfo);
        }

        /// <summary>
        /// Same spawn, wait and recycle pattern as the fight sound: the pooled source goes back to
        /// the pool once it stops playing.
        /// </summary>
        private System.Collections.IEnumerator PlayAndCleanup (AudioSource prefab)
        {
            var source = _pool.Spawn<AudioSource>(prefab);

            while (source.isPlaying)
            {
                yield return null;
            }

            _pool.Recycle<AudioSource>(source);
        }
    }
}
