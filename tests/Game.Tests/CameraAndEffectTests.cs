/*
 * Drives the built jousting scene one 1/60 s frame at a time and checks what the camera rigs and
 * the pooled effects do as play goes on. Each test starts from Play.Scene, which resets the
 * engine's static world and steps one frame, so no state carries between tests. Spawned copies are
 * found by name with their "(Clone)" suffix, and durations are counted in frames, 60 to a second.
 */
using System.Linq;
using System.Reflection;
using PelviVio.Pooling;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CameraTests
	{
		/// <summary>
		/// Includes inactive children, because the first test reads the linked rig's camera at the
		/// title while that rig is still inactive.
		/// </summary>
		private static Transform Camera( FollowBehaviour rig )
		{
			return rig.GetComponentsInChildren<UnityEngine.Camera>( true )[ 0 ].transform;
		}

		[Fact]
		public void TheTitleCameraLerpsToTheGameViewThenTheGameCamerasTakeOver()
		{
			var scene = Play.Scene();
			Assert.True( scene.TitleCamera.activeSelf );
			Assert.False( scene.LinkedRig.gameObject.activeSelf || scene.PlayerARig.gameObject.activeSelf );
			var start = scene.TitleCamera.transform.position;
			var target = Camera( scene.LinkedRig ).position;

			Play.Press( KeyCode.Alpha2 );
			// Press itself steps one frame, so this is 45 frames, about 0.75 s, after Alpha2; the
			// camera must then be 30% to 70% of the way, neither jumped nor stalled.
			Play.Frames( 44 );
			float halfway = Vector3.Distance( scene.TitleCamera.transform.position, target );
			Assert.InRange( halfway, 0.3f * Vector3.Distance( start, target ), 0.7f * Vector3.Distance( start, target ) );
			// 105 frames in all must bring it within 0.01 of the target.
			Play.Frames( 60 );
			Assert.InRange( Vector3.Distance( scene.TitleCamera.transform.position, target ), 0f, 0.01f );

			Play.BeginRound( scene );
			Assert.False( scene.TitleCamera.activeSelf );
			Assert.True( scene.LinkedRig.gameObject.activeSelf && scene.PlayerARig.gameObject.activeSelf && scene.PlayerBRig.gameObject.activeSelf );
		}

		[Fact]
		public void TheViewIsSplitWhileTheKnightsAreApartAndLinkedWhenTheyMeetWithObliqueProjections()
		{
			var scene = Play.Scene();
			Play.BeginRound( scene );
			// As a designer sets it on the component: the hidden camera takes it.
			typeof( ObliqueCamera ).GetField( "m_FieldOfView", BindingFlags.Instance | BindingFlags.NonPublic )
				.SetValue( Camera( scene.PlayerARig ).GetComponent<ObliqueCamera>(), 40f );
			// One frame lets the projection be rebuilt with the 40 degree field of view set just
			// above through reflection.
			Play.Frames( 1 );
			Assert.True( scene.PlayerARig.IsRendering && scene.PlayerBRig.IsRendering );
			Assert.False( scene.LinkedRig.IsRendering );
			var projection = Camera( scene.PlayerARig ).GetComponent<UnityEngine.Camera>().projectionMatrix;
			// An oblique perspective: no horizontal shear in [0,2], a vertical one of 0.4 in
			// [1,2], -1 in [3,2] for the perspective divide, and [1,1] equal to 1/tan(20°), about
			// 2.747, the cotangent of half the 40 degree field of view.
			Assert.Equal( 0f, projection[ 0, 2 ], 4 );
			Assert.Equal( 0.4f, projection[ 1, 2 ], 4 );
			Assert.Equal( -1f, projection[ 3, 2 ] );
			Assert.Equal( 1f / Mathf.Tan( 20f * Mathf.Deg2Rad ), projection[ 1, 1 ], 4 );

			// Once the distance is under 6 and one more frame has run, only the linked rig
			// renders.
			Play.Until( () => scene.Controller.PlayerDistance < 6f );
			Play.Frames( 1 );
			Assert.True( scene.LinkedRig.IsRendering );
			Assert.False( scene.PlayerARig.IsRendering || scene.PlayerBRig.IsRendering );
		}

		[Fact]
		public void RigsFollowTheAverageOrTheExtentsAndPullBackWithDistance()
		{
			var scene = Play.Scene();
			var targets = new[] { 0f, 0f, 12f }.Select( x => new GameObject { transform = { position = new Vector3( x, 0f, 0f ) } }.transform ).ToArray();
			scene.PlayerARig.SetTargets( targets );
			scene.LinkedRig.SetTargets( targets );
			// The positions are asserted without stepping a frame, so ResetFollows has to place
			// the rigs immediately.
			scene.Cameras.ResetFollows();
			var offset = scene.PlayerARig.GetComponentsInChildren<TransformLocalOffset>( true )[ 0 ].transform;
			// The offset's local x before the targets spread, kept to compare with later.
			float near = offset.localPosition.x;

			// Targets at x = 0, 0 and 12: the player rig sits at their mean, 12 / 3 = 4, and the
			// linked rig at the midpoint of their extents, (0 + 12) / 2 = 6.
			Assert.Equal( 4f, scene.PlayerARig.transform.position.x, 4 );
			Assert.Equal( 6f, scene.LinkedRig.transform.position.x, 4 );

			targets[ 2 ].position = new Vector3( 60f, 0f, 0f );
			scene.Cameras.ResetFollows();
			// With the spread widened to 0..60 the offset's local x is 2, below its value for the
			// 0..12 spread.
			Assert.Equal( 2f, offset.localPosition.x, 4 );
			Assert.True( near > 2f );
		}
	}

	public class EffectTests
	{
		[Fact]
		public void GoreFliesOffAndLeavesABloodPoolOnTheGround()
		{
			var scene = Play.Scene();
			var knight = scene.Knights[ 1 ];
			knight.BeginRun( MovementDirection.RightToLeft, 30f, 9f );
			// Damaging the Mid part spawns the gore prefab, found next as Gore(Clone).
			knight.DamageBodyPart( knight.Knight.GetComponentsInChildren<BodyPart>().Single( p => p.Type == BodyPartType.Mid ) );
			var gore = GameObject.Find( "Gore(Clone)" );
			Play.Frames( 30 );

			var chunk = GameObject.Find( "Chunk" ).transform;
			Assert.Null( chunk.parent );
			// After 30 frames the chunk has no parent and lies more than 1 unit along +x from the
			// gore, while no blood pool exists yet.
			Assert.True( chunk.position.x - gore.transform.position.x > 1f );
			Assert.Null( GameObject.Find( "Blood Pool(Clone)" ) );

			Play.Frames( 150 );
			var pool = GameObject.Find( "Blood Pool(Clone)" );
			Assert.NotNull( pool );
			// 180 frames in, the pool is down at ground height, y = 0 to two places.
			Assert.Equal( 0f, pool.transform.position.y, 2 );

			// Recycling the gore also takes its blood pool out of the world.
			scene.Pool.Recycle( gore );
			Assert.Null( GameObject.Find( "Blood Pool(Clone)" ) );
		}

		[Fact]
		public void HoofDustRisesAtTheHoofAndIsRecycledAfterItsTime()
		{
			var scene = Play.Scene();
			var horse = scene.Knights[ 0 ].GetComponentsInChildren<HorseDust>()[ 0 ];
			var hoof = horse.GetComponentsInChildren<Transform>().Single( t => t.name == "Front Left Hoof" );

			// Called directly: the dust appears unparented at the hoof's world position, along
			// with one of the two hoof prefabs.
			horse.FrontLeftHoof();
			var dust = GameObject.Find( "Dust(Clone)" );
			Assert.Null( dust.transform.parent );
			Assert.Equal( 0f, Vector3.Distance( hoof.position, dust.transform.position ), 4 );
			Assert.True( ( GameObject.Find( "Hoof(Clone)" ) ?? GameObject.Find( "Hoof 2(Clone)" ) ) != null );

			// After 302 frames, just over 5 s, the dust copy is inactive, and the next hoof call
			// spawns that same copy again.
			Play.Frames( 60 * 5 + 2 );
			Assert.False( dust.activeSelf );
			horse.FrontRightHoof();
			Assert.Same( dust, GameObject.Find( "Dust(Clone)" ) );
		}

		[Fact]
		public void RecycleOnCompleteRecyclesItsSourceWhenTheClipEnds()
		{
			var scene = Play.Scene();
			var recyclerPrefab = new GameObject( "Recycler" );
			recyclerPrefab.SetActive( false );
			var soundPrefab = new GameObject( "Cheer" );
			soundPrefab.SetActive( false );
			var sound = soundPrefab.AddComponent<AudioSource>();
			// 22050 samples at 44100 Hz make a 0.5 s clip, 30 frames long.
			sound.clip = AudioClip.Create( "Cheer", 22050, 1, 44100, false );

			var recycler = scene.Pool.Spawn( recyclerPrefab.AddComponent<RecycleOnComplete>() );
			var source = scene.Pool.Spawn( sound );
			recycler.Initialize( source );
			Play.Frames( 20 );
			// At 20 frames, about 0.33 s, the clip is still inside its 0.5 s.
			Assert.True( source.isPlaying && recycler.gameObject.activeSelf );

			Play.Frames( 20 );
			// At 40 frames the clip has ended, so the source and the recycler are both back in the
			// pool.
			Assert.False( source.gameObject.activeSelf || recycler.gameObject.activeSelf );
			// Spawning from the same prefab hands back the recycled source rather than a new copy.
			Assert.Same( source, scene.Pool.Spawn( sound ) );
		}

		[Fact]
		public void TheCrowdLoopFadesIntoTheNextAndIsRecycled()
		{
			var scene = Play.Scene();
			var first = GameObject.Find( "Crowd Loop(Clone)" );
			Assert.True( first.GetComponent<AudioSource>().isPlaying );

			// At 8 s the first loop copy has been recycled and a different copy plays at full
			// volume.
			Play.Frames( 60 * 8 );
			Assert.False( first.activeSelf );
			var second = GameObject.Find( "Crowd Loop(Clone)" );
			Assert.NotSame( first, second );
			Assert.Equal( 1f, second.GetComponent<AudioSource>().volume );

			Play.Frames( 60 * 7 );
			// 7 s later the first copy is active again, reused from the pool.
			Assert.True( first.activeSelf );
		}
	}
}
