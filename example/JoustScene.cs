// The scene that Unity's editor would hold, built by the host: every object, prefab and serialized field.
// No art: renderers, sprites and particles are empty placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using Game;
using PelviVio.Pooling;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Build returns one of these per scene. Its properties hand the host the parts it reads or
	/// drives, and each private helper returns what it made, so the calls can nest inside Set.
	/// </summary>
	public class JoustScene
	{
		/// <summary>
		/// A layer becomes a mask by shifting: the gore's ground mask is 1 &lt;&lt; 8 = 256, and
		/// the knight's impact mask is 1 &lt;&lt; 9 = 512.
		/// </summary>
		public const int GroundLayer = 8;
		/// <summary>
		/// The knight root, its three body parts and the lance are put on this layer, so the 512
		/// impact mask covers all of them.
		/// </summary>
		public const int RagdollLayer = 9;

		public GameController Controller { get; private set; }
		public PoolManager Pool { get; private set; }
		public CameraSetup Cameras { get; private set; }
		public GameObject TitleCamera { get; private set; }
		public FollowBehaviour PlayerARig { get; private set; }
		public FollowBehaviour PlayerBRig { get; private set; }
		public FollowBehaviour LinkedRig { get; private set; }
		public TitleDialog Title { get; private set; }
		public BreakdownDialog Breakdown { get; private set; }
		public InputPromptDialog InputPrompt { get; private set; }
		public FightDialog Fight { get; private set; }
		public BattleDialog Battle { get; private set; }
		public RoundOverDialog RoundOver { get; private set; }
		public PukeController Pukes { get; private set; }
		public GameObject LeftWon { get; private set; }
		public GameObject RightWon { get; private set; }
		public GameObject Draw { get; private set; }
		public GameObject DefaultGore { get; private set; }

		/// <summary>
		/// Every scene object hangs under this root. Prefabs are kept outside it, so activating the
		/// root does not wake them.
		/// </summary>
		private Transform _root;

		// The knights, as the game registered them: left (player 1) first.
		public List<PlayerKnight> Knights
		{
			get
			{
				// Each read makes a new list and fills it from the locator, so it shows whatever
				// is registered at that moment.
				var knights = new List<PlayerKnight>();
				Locator.Get().LocateAll( knights );
				return knights;
			}
		}

		// Builds the scene under an inactive root, wires it, then activates it as loading a scene would.
		public static JoustScene Build()
		{
			var scene = new JoustScene();
			var root = new GameObject( "Scene" );
			// With the root inactive, no Awake or OnEnable runs under it while Create adds
			// components. Without this, a component could wake before Set had filled its
			// serialized fields.
			root.SetActive( false );
			scene._root = root.transform;
			scene.Create();
			// Activating the root wakes the whole tree at once. Each behaviour then gets its Start
			// on the first Engine.Step, since Start waits for a frame.
			root.SetActive( true );
			return scene;
		}

		private void Create()
		{
			var poolObject = Child( _root, "Pool Manager", Vector3.zero );
			Pool = poolObject.AddComponent<PoolManager>();
			// PoolManager is a plain MonoBehaviour, so it is handed to a separate Locatable
			// component through that component's m_Behaviours array.
			Set( poolObject.AddComponent<Locatable>(), "m_Behaviours", new MonoBehaviour[] { Pool } );

			var ground = Child( _root, "Ground", Vector3.zero );
			ground.layer = GroundLayer;
			var groundBox = ground.AddComponent<BoxCollider>();
			// A box 1 high centred at y = -0.5 has its top face at y = 0. With a size of 400 by
			// 40, it spans x from -200 to 200 and z from -20 to 20.
			groundBox.center = new Vector3( 0f, -0.5f, 0f );
			groundBox.size = new Vector3( 400f, 1f, 40f );

			CreateCameras();
			CreateDialogs();

			var controllerObject = Child( _root, "Game Controller", Vector3.zero );
			Controller = controllerObject.AddComponent<GameController>();
			// The A and L keys here must match those given to the input prompt elements and to the
			// fight dialog, and Program's help text. Changing only one of them splits the
			// controls.
			Set( Controller,
				"m_Player1Key", KeyCode.A,
				"m_Player2Key", KeyCode.L,
				"m_PlayerPrefab", CreatePlayer(),
				"m_AmbientLoopPrefab", Sound( "Crowd Loop", 8f ),
				"m_AmbientScreamLoopPrefab", Sound( "Crowd Scream Loop", 4f ),
				"m_BuildupOneShotPrefab", Sound( "Buildup", 6f ),
				"m_DupstepOneShotPrefab", Sound( "Dubstep", 4f ),
				"m_StartDistance", 30f,
				"m_ImpactForce", 10f,
				"m_ImpactRadius", 1.5f,
				"m_StrongSpeed", 9f,
				"m_NormalSnapshot", new AudioMixerSnapshot(),
				"m_SlowTimeSnapshot", new AudioMixerSnapshot() );
		}

		private void CreateCameras()
		{
			TitleCamera = Child( _root, "Title Camera", new Vector3( 0f, 12f, -45f ) );
			TitleCamera.AddComponent<Camera>();

			// Viewport rects start at the bottom-left corner. Rig A's (0, 0.5, 1, 0.5) is the top
			// half of the screen and rig B's (0, 0, 1, 0.5) is the bottom half. Their offsets
			// mirror each other in x.
			PlayerARig = Rig( "Camera Rig A", FollowType.Average, new Vector3( 7f, 2f, -10f ), new Vector3( 2f, 3f, -14f ), new Rect( 0f, 0.5f, 1f, 0.5f ) );
			PlayerBRig = Rig( "Camera Rig B", FollowType.Average, new Vector3( -7f, 2f, -10f ), new Vector3( -2f, 3f, -14f ), new Rect( 0f, 0f, 1f, 0.5f ) );
			// The linked rig covers the whole screen and uses the Extents follow type; the two
			// split rigs use Average.
			LinkedRig = Rig( "Camera Rig Linked", FollowType.Extents, new Vector3( 0f, 3f, -8f ), new Vector3( 0f, 8f, -30f ), new Rect( 0f, 0f, 1f, 1f ) );

			var lerpObject = Child( _root, "Camera Lerp", Vector3.zero );
			// The lerp moves from the title camera to the linked rig's camera over 1.5 seconds.
			// The true argument is needed because the root is still inactive here: without it,
			// inactive objects are skipped, the array comes back empty and the index throws.
			var lerp = Set( lerpObject.AddComponent<CameraLerp>(),
				"m_Sources", new[] { TitleCamera.transform },
				"m_Targets", new[] { LinkedRig.GetComponentsInChildren<Camera>( true )[ 0 ].transform },
				"m_Curve", AnimationCurve.Linear( 0f, 0f, 1f, 1f ),
				"m_Time", 1.5f );

			var setupObject = Child( _root, "Camera Setup", Vector3.zero );
			// m_GameCameras holds the three rig roots and m_TitleCameras the title camera, so
			// CameraSetup has both groups to switch between.
			Cameras = Set( setupObject.AddComponent<CameraSetup>(),
				"m_PlayerA", PlayerARig,
				"m_PlayerB", PlayerBRig,
				"m_Linked", LinkedRig,
				"m_GameCameras", new[] { PlayerARig.gameObject, PlayerBRig.gameObject, LinkedRig.gameObject },
				"m_TitleCameras", new[] { TitleCamera },
				"m_Lerps", new[] { lerp } );
		}

		// A follow rig: the root follows its targets, its child keeps an offset by their distance, the camera sits below.
		private FollowBehaviour Rig( string name, FollowType followType, Vector3 nearOffset, Vector3 farOffset, Rect viewport )
		{
			var rig = Child( _root, name, Vector3.zero );
			// TransformFollow and TransformLocalOffset both start with empty target arrays.
			var follow = Set( rig.AddComponent<TransformFollow>(),
				"m_Speed", 40f, "m_Acceleration", 120f, "m_FalloffDistance", 2f, "m_FollowType", followType,
				"m_Falloff", AnimationCurve.Linear( 0f, 0.2f, 1f, 1f ), "m_Targets", new Transform[ 0 ] );
			var offsetObject = Child( rig.transform, "Offset", Vector3.zero );
			// nearOffset goes to m_MinOffset and farOffset to m_MaxOffset, paired with the 4 and
			// 60 unit distances. The three axis curves are all straight lines from 0 to 1.
			var offset = Set( offsetObject.AddComponent<TransformLocalOffset>(),
				"m_MinDistance", 4f, "m_MaxDistance", 60f, "m_MinOffset", nearOffset, "m_MaxOffset", farOffset,
				"m_XCurve", AnimationCurve.Linear( 0f, 0f, 1f, 1f ), "m_YCurve", AnimationCurve.Linear( 0f, 0f, 1f, 1f ),
				"m_ZCurve", AnimationCurve.Linear( 0f, 0f, 1f, 1f ), "m_Targets", new Transform[ 0 ] );
			var cameraObject = Child( offsetObject.transform, "Camera", Vector3.zero );
			var camera = cameraObject.AddComponent<Camera>();
			// The same rect goes to the camera and to ObliqueCamera's m_ViewportRect. Keep the two
			// equal when changing a viewport.
			camera.rect = viewport;
			Set( cameraObject.AddComponent<ObliqueCamera>(), "m_PlaneDistortion", new Vector2( 0f, 0.2f ), "m_ViewportRect", viewport );
			// FollowBehaviour sits on the rig root beside TransformFollow, and it is what
			// PlayerARig, PlayerBRig and LinkedRig hold.
			return Set( rig.AddComponent<FollowBehaviour>(), "m_Camera", camera, "m_Follow", follow, "m_Offset", offset );
		}

		private void CreateDialogs()
		{
			// Program casts typed characters straight to KeyCode. A typed '1' is char 49, which is
			// Alpha1 (48 + 1); '2' is Alpha2, and 'b' (98) is B.
			Title = Set( Child( _root, "Title Dialog", Vector3.zero ).AddComponent<TitleDialog>(),
				"m_SoloKey", KeyCode.Alpha1, "m_VersusKey", KeyCode.Alpha2, "m_BreakdownKey", KeyCode.B );
			// The breakdown dialog gets no serialized fields.
			Breakdown = Child( _root, "Breakdown Dialog", Vector3.zero ).AddComponent<BreakdownDialog>();

			var prompt = Child( _root, "Input Prompt Dialog", Vector3.zero );
			InputPrompt = Set( prompt.AddComponent<InputPromptDialog>(),
				"m_Player1Input", Element( prompt.transform, "Player 1 Input", KeyCode.A ),
				"m_Player2Input", Element( prompt.transform, "Player 2 Input", KeyCode.L ) );

			var fight = Child( _root, "Fight Dialog", Vector3.zero );
			var fightAnimator = fight.AddComponent<Animator>();
			// The dialog's own animator is on the dialog root, and each lance animator is on its
			// own child object.
			Fight = Set( fight.AddComponent<FightDialog>(),
				"m_DialogAnimator", fightAnimator,
				"m_LeftLanceAnimator", Child( fight.transform, "Left Lance", Vector3.zero ).AddComponent<Animator>(),
				"m_RightLanceAnimator", Child( fight.transform, "Right Lance", Vector3.zero ).AddComponent<Animator>(),
				"m_FightSource", Sound( "Fight", 1f ),
				"m_PlayerAKey", KeyCode.A,
				"m_PlayerBKey", KeyCode.L );

			var battle = Child( _root, "Battle Dialog", Vector3.zero );
			Battle = Set( battle.AddComponent<BattleDialog>(),
				"m_Player1Slider", Child( battle.transform, "Player 1 Slider", Vector3.zero ).AddComponent<Slider>(),
				"m_Player2Slider", Child( battle.transform, "Player 2 Slider", Vector3.zero ).AddComponent<Slider>(),
				"m_Player1Bar", Child( battle.transform, "Player 1 Bar", Vector3.zero ).AddComponent<Image>(),
				"m_Player2Bar", Child( battle.transform, "Player 2 Bar", Vector3.zero ).AddComponent<Image>(),
				"m_DominationColor", new Color( 1f, 0.8f, 0f ),
				"m_WeakColor", new Color( 0.5f, 0.5f, 0.5f ),
				"m_StrongColor", new Color( 1f, 0f, 0f ),
				"m_Player1VulnerabilityElement", Vulnerability( battle.transform, "Player 1 Guard" ),
				"m_Player2VulnerabilityElement", Vulnerability( battle.transform, "Player 2 Guard" ) );

			var roundOver = Child( _root, "Round Over Dialog", Vector3.zero );
			// These three children are kept as properties so that Program can tell the round's
			// outcome from which of them is active.
			LeftWon = Child( roundOver.transform, "Left Won", Vector3.zero );
			RightWon = Child( roundOver.transform, "Right Won", Vector3.zero );
			Draw = Child( roundOver.transform, "Draw", Vector3.zero );
			RoundOver = Set( roundOver.AddComponent<RoundOverDialog>(), "m_LeftWon", LeftWon, "m_RightWon", RightWon, "m_Draw", Draw );

			var pukes = Child( _root, "Pukes", Vector3.zero );
			// The two particle systems mirror each other at x = -20 and x = 20. They share a 0.5
			// chance and delays from 0.5 to 2 seconds.
			Pukes = Set( pukes.AddComponent<PukeController>(),
				"m_Pukes", new[] { Child( pukes.transform, "Puke Left", new Vector3( -20f, 5f, 10f ) ).AddComponent<ParticleSystem>(),
					Child( pukes.transform, "Puke Right", new Vector3( 20f, 5f, 10f ) ).AddComponent<ParticleSystem>() },
				"m_PukeChance", 0.5f, "m_PukeMinDelay", 0.5f, "m_PukeMaxDelay", 2f );

			// The count-down dialog is not kept in a property.
			Child( _root, "Count Down Dialog", Vector3.zero ).AddComponent<CountDownDialog>();
		}

		/// <summary>
		/// Each input element owns two child transforms, for the ready-up and the letter, and
		/// carries its key Image on its own object.
		/// </summary>
		private static InputElement Element( Transform parent, string name, KeyCode key )
		{
			var element = Child( parent, name, Vector3.zero );
			return Set( element.AddComponent<InputElement>(),
				"m_ReadyUpTranform", Child( element.transform, "Ready Up", Vector3.zero ).transform,
				"m_LetterTransform", Child( element.transform, "Letter", Vector3.zero ).transform,
				"m_KeyImage", element.AddComponent<Image>(),
				"m_ReadyUpCurve", new AnimationCurve( new Keyframe( 0f, 0f ), new Keyframe( 0.5f, 1f ), new Keyframe( 1f, 0f ) ),
				"m_ReadyUpTime", 1f,
				"m_KeyCode", key,
				"m_ReadyUpPosB", new Vector3( 0f, 10f, 0f ),
				"m_KeyDownLetterPos", new Vector3( 0f, -4f, 0f ) );
		}

		private static VulnerabilityElement Vulnerability( Transform parent, string name )
		{
			var element = Child( parent, name, Vector3.zero );
			return Set( element.AddComponent<VulnerabilityElement>(), "m_Image", element.AddComponent<Image>() );
		}

		private PlayerKnight CreatePlayer()
		{
			// Two gore prefabs are made. "Default Gore" goes to the knight's m_DefaultGore and the
			// DefaultGore property, while "Gore" goes to every damage point and body part.
			var defaultGore = Gore( "Default Gore" );
			DefaultGore = defaultGore;
			var gore = Gore( "Gore" );

			// The player prefab is inactive and outside the root. PlayerInput and PlayerAI both
			// point at the same PlayerKnight on it.
			var player = Prefab( "Player Knight" );
			var knight = player.AddComponent<PlayerKnight>();
			Set( player.AddComponent<PlayerInput>(), "m_Knight", knight );
			Set( player.AddComponent<PlayerAI>(), "m_Knight", knight );
			return Set( knight,
				"m_MinSpeed", 4f, "m_MaxSpeed", 15f, "m_Acceleration", 12f,
				"m_AccelerationImpulse", 1.2f, "m_TargetSpeedCooloff", 2.5f,
				"m_AmplitudeImpulse", 0.3f, "m_AmplitudeCooloff", 1f,
				"m_FrequencyImpulse", 0.3f, "m_FrequencyCooloff", 1f,
				"m_VulnerabilityTime", 0.5f, "m_VulnerabilityDelay", 0.2f,
				"m_ImpactMask", (LayerMask)( 1 << RagdollLayer ),
				"m_HorseModelPrefab", Horse( gore ),
				"m_KnightModelPrefab", Knight( gore ),
				"m_LanceModelPrefab", Lance(),
				"m_DefaultGore", defaultGore,
				"m_ScreamSources", new[] { Sound( "Scream", 1.5f ), Sound( "Wail", 2f ) },
				"m_ImpactSources", new[] { Sound( "Impact", 0.5f ) } );
		}

		private static HorseModel Horse( GameObject gore )
		{
			var horse = Prefab( "Horse" );
			var animator = horse.AddComponent<Animator>();
			// The horse's board is given no rigidbodies, unlike the knight's board, which gets the
			// knight's root body.
			var board = Set( horse.AddComponent<AnimationBoard>(), "m_Animator", animator, "m_Rigidbodies", new Rigidbody[ 0 ] );
			var dust = Set( horse.AddComponent<HorseDust>(),
				"m_BackLeftHoof", Child( horse.transform, "Back Left Hoof", new Vector3( -0.3f, 0f, -0.9f ) ).transform,
				"m_BackRightHoof", Child( horse.transform, "Back Right Hoof", new Vector3( 0.3f, 0f, -0.9f ) ).transform,
				"m_FrontLeftHoof", Child( horse.transform, "Front Left Hoof", new Vector3( -0.3f, 0f, 0.9f ) ).transform,
				"m_FrontRightHoof", Child( horse.transform, "Front Right Hoof", new Vector3( 0.3f, 0f, 0.9f ) ).transform,
				"m_DustParticle", Particles( "Dust" ),
				"m_HoofSources", new[] { Sound( "Hoof", 0.3f ), Sound( "Hoof 2", 0.3f ) },
				"m_HorseNeighSources", new[] { Sound( "Neigh", 1f ) } );
			return Set( horse.AddComponent<HorseModel>(),
				"m_Animator", board,
				"m_KnightAnchor", Child( horse.transform, "Knight Anchor", new Vector3( 0f, 1.5f, 0f ) ).transform,
				"m_HorseDust", dust,
				"m_HeadDamageInfo", Damage( horse.transform, "Horse Head", new Vector3( 0f, 1.8f, 1.2f ), gore ),
				"m_NeckDamageInfo", Damage( horse.transform, "Horse Neck", new Vector3( 0f, 1.4f, 0.9f ), gore ),
				"m_LeftLegDamageInfo", Damage( horse.transform, "Horse Left Leg", new Vector3( -0.3f, 0.5f, 0.9f ), gore ),
				"m_RightLegDamageInfo", Damage( horse.transform, "Horse Right Leg", new Vector3( 0.3f, 0.5f, 0.9f ), gore ) );
		}

		// The rider: a ragdoll body at its root (kinematic until unseated) and three body parts the lances can hit.
		private static KnightModel Knight( GameObject gore )
		{
			var knight = Prefab( "Knight" );
			knight.layer = RagdollLayer;
			var animator = knight.AddComponent<Animator>();
			var body = knight.AddComponent<Rigidbody>();
			// The root body starts kinematic, so physics does not move it.
			body.isKinematic = true;
			// The torso sphere is centred at y = 0.6 with radius 0.35, so it spans y from 0.25 to
			// 0.95.
			var torso = knight.AddComponent<SphereCollider>();
			torso.center = new Vector3( 0f, 0.6f, 0f );
			torso.radius = 0.35f;
			// The part boxes span y 0.95 to 1.45 (upper), 0.3 to 0.9 (mid) and -0.25 to 0.25
			// (lower). The upper box starts where the torso sphere ends.
			var upper = Part( knight.transform, BodyPartType.Upper, new Vector3( 0f, 1.2f, 0f ), new Vector3( 0.6f, 0.5f, 0.6f ), gore );
			var mid = Part( knight.transform, BodyPartType.Mid, new Vector3( 0f, 0.6f, 0f ), new Vector3( 0.6f, 0.6f, 0.6f ), gore );
			var lower = Part( knight.transform, BodyPartType.Lower, new Vector3( 0f, 0f, 0f ), new Vector3( 0.6f, 0.5f, 0.6f ), gore );
			return Set( knight.AddComponent<KnightModel>(),
				"m_Animator", Set( knight.AddComponent<AnimationBoard>(), "m_Animator", animator, "m_Rigidbodies", new[] { body } ),
				"m_LanceAnchor", Child( knight.transform, "Lance Anchor", new Vector3( 0f, 0.6f, 0f ) ).transform,
				"m_BodyColliders", new Collider[] { torso, upper.GetComponent<Collider>(), mid.GetComponent<Collider>(), lower.GetComponent<Collider>() },
				"m_BodyParts", new[] { upper, mid, lower },
				"m_GameArmature", Child( knight.transform, "Armature", new Vector3( 0f, 0.6f, 0f ) ).transform,
				"m_HeadDamageInfo", Damage( knight.transform, "Head", new Vector3( 0f, 1.3f, 0f ), gore ),
				"m_LeftArmDamageInfo", Damage( knight.transform, "Left Arm", new Vector3( -0.3f, 0.7f, 0f ), gore ),
				"m_LeftLegDamageInfo", Damage( knight.transform, "Left Leg", new Vector3( -0.2f, 0f, 0f ), gore ),
				"m_RightLegDamageInfo", Damage( knight.transform, "Right Leg", new Vector3( 0.2f, 0f, 0f ), gore ) );
		}

		private static BodyPart Part( Transform knight, BodyPartType type, Vector3 position, Vector3 size, GameObject gore )
		{
			// The enum value's name becomes the object name, so Upper gives "Upper Body".
			var part = Child( knight, type + " Body", position );
			// A new child does not take its parent's layer. Each part is therefore put on the
			// ragdoll layer itself; otherwise it would stay on layer 0, outside the 512 impact
			// mask.
			part.layer = RagdollLayer;
			part.AddComponent<BoxCollider>().size = size;
			// Each part has its own kinematic body, separate from the knight's root body.
			part.AddComponent<Rigidbody>().isKinematic = true;
			return Set( part.AddComponent<BodyPart>(), "m_Type", type, "m_GorePrefab", gore );
		}

		// The lance's tip is a trigger three units ahead, reaching across into the other lane.
		private static LanceModel Lance()
		{
			var lance = Prefab( "Lance" );
			lance.layer = RagdollLayer;
			var animator = lance.AddComponent<Animator>();
			var body = lance.AddComponent<Rigidbody>();
			body.isKinematic = true;
			var tip = lance.AddComponent<SphereCollider>();
			tip.isTrigger = true;
			// The sphere is centred 0.8 to the side and 3 ahead of the lance's origin. With radius
			// 0.3, it covers z from 2.7 to 3.3 in the lance's local space.
			tip.center = new Vector3( 0.8f, 0f, 3f );
			tip.radius = 0.3f;
			return Set( lance.AddComponent<LanceModel>(),
				"m_Animator", Set( lance.AddComponent<PoleAnimation>(), "animator", animator, "m_Rigidbodies", new[] { body } ),
				"m_LanceParts", new[] { Child( lance.transform, "Lance Mesh", Vector3.zero ).AddComponent<SkinnedMeshRenderer>() },
				"m_Colliders", new Collider[] { tip } );
		}

		private static DamageInfo Damage( Transform parent, string name, Vector3 position, GameObject gore )
		{
			// Each damage point is an anchor object with two renderer children: "X Stump" and the
			// body renderer "X".
			var anchor = Child( parent, name + " Anchor", position ).transform;
			var stump = Child( anchor, name + " Stump", Vector3.zero ).AddComponent<SkinnedMeshRenderer>();
			// The stump renderer starts disabled; only the body renderer is enabled.
			stump.enabled = false;
			return new DamageInfo
			{
				Anchor = anchor,
				Gore = gore,
				Body = new[] { Child( anchor, name, Vector3.zero ).AddComponent<SkinnedMeshRenderer>() },
				Stump = new[] { stump }
			};
		}

		// Gore: a chunk and a bit that fly off, a stream and a squirt, and a blood pool where the chunk lands.
		private static GameObject Gore( string name )
		{
			var gore = Prefab( name );
			// The chunk's rigidbody is the one handed to GoreBehaviour as m_RigidBody.
			var chunk = Child( gore.transform, "Chunk", Vector3.zero ).AddComponent<Rigidbody>();
			Child( gore.transform, "Bit", Vector3.zero ).AddComponent<Rigidbody>();
			Set( gore.AddComponent<GoreBehaviour>(),
				"m_SquirtPrefab", Particles( "Squirt" ),
				"m_StreamPrefab", Particles( "Stream" ),
				"m_GoreBitPrefab", Particles( "Gore Bit" ),
				"m_LayerMask", (LayerMask)( 1 << GroundLayer ),
				"m_RigidBody", chunk,
				"m_BloodPoolPrefab", Prefab( "Blood Pool" ) );
			return gore;
		}

		private static GameObject Particles( string name )
		{
			var particles = Prefab( name );
			particles.AddComponent<ParticleSystem>();
			return particles;
		}

		private static AudioSource Sound( string name, float seconds )
		{
			var source = Prefab( name ).AddComponent<AudioSource>();
			// The sample count is seconds times 44100, truncated to an int. For example, 8 seconds
			// gives 352800 samples in one channel at 44100 Hz.
			source.clip = AudioClip.Create( name, (int)( seconds * 44100 ), 1, 44100, false );
			return source;
		}

		private static GameObject Prefab( string name )
		{
			var prefab = new GameObject( name );
			// A prefab is inactive and has no parent, so it never wakes on its own.
			// PoolManager.Spawn activates each copy it makes.
			prefab.SetActive( false );
			return prefab;
		}

		private static GameObject Child( Transform parent, string name, Vector3 localPosition )
		{
			var child = new GameObject( name );
			// Passing false keeps the local values instead of the world pose, so the position set
			// next is relative to the parent.
			child.transform.SetParent( parent, false );
			child.transform.localPosition = localPosition;
			return child;
		}

		// Sets serialized fields by name, as the editor's inspector does.
		private static T Set<T>( T target, params object[] fields )
		{
			// Arguments come in pairs, name then value. Each name must be a string, or the cast
			// throws.
			for ( int i = 0; i < fields.Length; i += 2 )
			{
				var name = (string)fields[ i ];
				FieldInfo field = null;
				// A lookup with DeclaredOnly checks one class at a time. Walking up BaseType
				// therefore finds private fields declared on base classes, which a single GetField
				// call on the derived type would miss.
				for ( var type = target.GetType(); field == null && type != null; type = type.BaseType )
					field = type.GetField( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
				// A misspelt or renamed field throws here while the scene is being built, naming
				// the type and the field.
				if ( field == null )
					throw new ArgumentException( target.GetType().Name + " has no field " + name );
				field.SetValue( target, fields[ i + 1 ] );
			}
			return target;
		}
	}
}
