/*
 * Each test plays from a fresh scene, taps keys to set the knights' speeds and checks the outcome
 * when the round ends. The damage test instead calls BeginRun, DamageBodyPart and EndRun directly
 * on one knight, pass after pass.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// The rules that play rests on: hit resolution, the battle HUD's colours and the choice of damage.
	public class RuleTests
	{
		[Fact]
		public void AGuardedKnightUnseatsAFasterVulnerableOne()
		{
			var scene = Play.Scene();
			Play.BeginRound( scene );
			// Both tap until 45 apart, then only the left one until 16, so the left knight is
			// faster while the right one ends strong.
			Play.Tap( scene, 45f, 6, KeyCode.A, KeyCode.L );
			Play.Tap( scene, 16f, 6, KeyCode.A );
			var left = scene.Knights[ 0 ];
			var right = scene.Knights[ 1 ];
			Assert.True( left.Speed > right.Speed && right.IsStrong );

			Play.FinishRound( scene );

			Assert.True( scene.RightWon.activeSelf );
			Assert.False( Play.Seated( left ) );
		}

		[Fact]
		public void AtTheSameSpeedTheRoundsTieWinnerWinsAsTheHudForetold()
		{
			var scene = Play.Scene();
			Play.BeginRound( scene );
			// Both tapping every 12 frames keeps their speeds equal; PlayerWillWin must then pick
			// exactly one knight, and the result must match it.
			Play.Tap( scene, 30f, 12, KeyCode.A, KeyCode.L );
			var left = scene.Knights[ 0 ];
			var right = scene.Knights[ 1 ];
			Play.Until( () => scene.Controller.PlayerDistance < 16f );
			Assert.Equal( left.Speed, right.Speed );
			Assert.True( left.IsStrong );
			bool leftWillWin = scene.Controller.PlayerWillWin( left );
			Assert.NotEqual( leftWillWin, scene.Controller.PlayerWillWin( right ) );

			Play.FinishRound( scene );

			Assert.Equal( leftWillWin, scene.LeftWon.activeSelf );
			Assert.Equal( !leftWillWin, scene.RightWon.activeSelf );
		}

		[Fact]
		public void TheHudShowsTheWinningBarDominatingAndTheSlowBarWeak()
		{
			var scene = Play.Scene();
			Play.BeginRound( scene );
			Play.Tap( scene, 40f, 6, KeyCode.A );
			Play.Until( () => scene.Controller.PlayerDistance < 20f );
			var bars = scene.Battle.GetComponentsInChildren<Image>().Where( i => i.name.EndsWith( "Bar" ) ).ToArray();

			// The left knight tapped, so the first bar shows gold (1, 0.8, 0) and the idle right
			// knight's bar grey.
			AssertColor( new Color( 1f, 0.8f, 0f ), bars[ 0 ].color );
			AssertColor( new Color( 0.5f, 0.5f, 0.5f ), bars[ 1 ].color );
		}

		/// <summary>
		/// Compares r, g and b to one decimal place; alpha is not checked.
		/// </summary>
		private static void AssertColor( Color expected, Color actual )
		{
			Assert.Equal( expected.r, actual.r, 1 );
			Assert.Equal( expected.g, actual.g, 1 );
			Assert.Equal( expected.b, actual.b, 1 );
		}

		// Mid hits take the knight's arm and the horse's head (each once), then the horse's neck, then the default gore.
		[Fact]
		public void DamageIsPickedFromWhatIsLeftThenTheNeckThenTheDefaultGore()
		{
			var scene = Play.Scene();
			var knight = scene.Knights[ 1 ];
			var mid = knight.Knight.GetComponentsInChildren<BodyPart>().Single( p => p.Type == BodyPartType.Mid );
			var lost = new System.Collections.Generic.List<string>();
			for ( int round = 0; round < 3; round++ )
			{
				knight.BeginRun( MovementDirection.RightToLeft, 30f, 9f );
				knight.DamageBodyPart( mid );
				knight.EndRun();
				// Except leaves only the stump added on this pass, and Single requires exactly
				// one.
				lost.Add( Play.Stumps( knight ).Except( lost ).Single() );
			}
			// The first two losses can come in either order, so they are sorted before comparing.
			Assert.Equal( new[] { "Horse Head Stump", "Left Arm Stump" }, lost.Take( 2 ).OrderBy( s => s ) );
			Assert.Equal( "Horse Neck Stump", lost[ 2 ] );
			Assert.DoesNotContain( knight.GetComponentsInChildren<GoreBehaviour>(), g => g.name == "Default Gore(Clone)" );

			knight.BeginRun( MovementDirection.RightToLeft, 30f, 9f );
			knight.DamageBodyPart( mid );

			// With those three parts gone, the fourth hit adds no stump and spawns the default
			// gore instead.
			Assert.Equal( 3, Play.Stumps( knight ).Count );
			Assert.Contains( knight.GetComponentsInChildren<GoreBehaviour>(), g => g.name == "Default Gore(Clone)" );
		}
	}
}
