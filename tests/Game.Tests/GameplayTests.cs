/*
 * Plays whole rounds through key presses and checks the screens, slow motion, unseating and lost
 * parts that follow. Play.BeginRound presses Alpha2 or Alpha1 at the title, then A (and L in
 * versus) at the prompt, and waits for the battle screen. Play.Tap presses keys every few frames
 * while the knights are farther apart than a given distance, which is how a test makes one side
 * tap more than the other.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game as it is played: through the example's scene, with the keys a player presses.
	public class GameplayTests
	{
		[Fact]
		public void TheBreakdownOpensFromTheTitleAndAnyKeyReturns()
		{
			var scene = Play.Scene();
			Assert.True( scene.Title.gameObject.activeSelf );

			Play.Press( KeyCode.B );
			Assert.False( scene.Title.gameObject.activeSelf );
			Assert.True( scene.Breakdown.gameObject.activeSelf );

			// X stands for any key.
			Play.Press( KeyCode.X );
			Assert.True( scene.Title.gameObject.activeSelf );
			Assert.False( scene.Breakdown.gameObject.activeSelf );
		}

		[Fact]
		public void AVersusRoundIsWonByTheQuickerTapperWhoUnseatsTheOther()
		{
			var scene = Play.Scene();
			Play.Press( KeyCode.Alpha2 );
			Assert.False( scene.Title.gameObject.activeSelf );
			Assert.True( scene.InputPrompt.gameObject.activeSelf && scene.Fight.gameObject.activeSelf );

			Play.BeginRound( scene );
			var left = scene.Knights[ 0 ];
			var right = scene.Knights[ 1 ];
			// Only the left player taps, every 6 frames until the knights are 30 apart, so only
			// the left knight ends strong.
			Play.Tap( scene, 30f, 6, KeyCode.A );
			Assert.True( left.IsStrong && !right.IsStrong );
			Play.Until( () => scene.Controller.PlayerDistance < 16f );
			Play.Frames( 1 );
			// Once under 16 apart, time runs below half speed.
			Assert.True( Time.timeScale < 0.5f );
			var pukes = scene.Pukes.GetComponentsInChildren<ParticleSystem>();
			Assert.DoesNotContain( pukes, p => p.isPlaying );
			bool puked = false;
			// The puke particle systems are off at first and must play at some frame before the
			// round-over dialog shows; the |= keeps the first sighting across frames.
			Play.Until( () => ( puked |= pukes.Any( p => p.isPlaying ) ) && scene.RoundOver.gameObject.activeSelf );

			Assert.True( scene.LeftWon.activeSelf );
			Assert.False( scene.RightWon.activeSelf || scene.Draw.activeSelf );
			Assert.True( Play.Seated( left ) );
			Assert.False( Play.Seated( right ) );
			Assert.True( right.Knight.Animator.RigidbodiesEnabled );
			// Only the unseated knight's rigidbodies are switched on; the winner and its lance
			// stay off.
			Assert.False( left.Knight.Animator.RigidbodiesEnabled || left.Knight.GetComponentsInChildren<LanceModel>()[ 0 ].Animator.RigidbodiesEnabled );
			Assert.Single( Play.Stumps( right ) );
			Assert.Empty( Play.Stumps( left ) );

			// The next round starts by itself: the prompt returns and time is back at normal
			// speed.
			Play.Until( () => scene.InputPrompt.gameObject.activeSelf );
			Assert.True( scene.Fight.gameObject.activeSelf );
			Assert.Equal( 1f, Time.timeScale );
		}

		[Fact]
		public void ASoloRoundIsPlayedAgainstTheAIWhosePressesShow()
		{
			var scene = Play.Scene();
			Play.Press( KeyCode.Alpha1 );
			Assert.True( scene.InputPrompt.gameObject.activeSelf );
			// ShowSolo has disabled player 2's input.
			Assert.False( scene.InputPrompt.Player2Input.enabled );

			Play.BeginRound( scene, solo: true );
			var ai = scene.Knights[ 1 ];
			bool pressShown = false;
			float topSpeed = 0f;
			Play.Until( () =>
			{
				// The disabled input still reports the AI's key presses as key-down.
				pressShown |= scene.InputPrompt.Player2Input.IsKeyDown;
				topSpeed = Mathf.Max( topSpeed, ai.Speed );
				return scene.RoundOver.gameObject.activeSelf;
			} );

			Assert.True( pressShown );
			Assert.True( topSpeed > 9f );
			Assert.True( scene.LeftWon.activeSelf || scene.RightWon.activeSelf );
		}

		[Fact]
		public void WhenNeitherKnightIsStrongTheRoundIsADraw()
		{
			var scene = Play.Scene();
			Play.BeginRound( scene );
			Play.Until( () => scene.Controller.PlayerDistance < 15f );
			// With no taps neither knight is strong, and time stays at normal speed past 15 apart.
			Assert.Equal( 1f, Time.timeScale );
			Play.FinishRound( scene );

			Assert.True( scene.Draw.activeSelf );
			Assert.False( scene.LeftWon.activeSelf || scene.RightWon.activeSelf );
			Assert.True( scene.Knights.All( Play.Seated ) );
			Assert.True( scene.Knights.All( k => Play.Stumps( k ).Count == 0 ) );
			// A draw leaves the pukes disabled.
			Assert.False( scene.Pukes.EnablePukes );
		}

		[Fact]
		public void TheNextRoundStartsTheKnightsSeatedAtTheirStartsAndKeepsLostParts()
		{
			var scene = Play.Scene();
			Play.BeginRound( scene );
			Play.Tap( scene, 30f, 6, KeyCode.A );
			Play.FinishRound( scene );
			var right = scene.Knights[ 1 ];
			var lost = Play.Stumps( right );

			Play.BeginRound( scene );

			// The knights restart at -30 and 30 and seated, with the right knight's stump from the
			// round before kept.
			Assert.Equal( -30f, scene.Knights[ 0 ].Position );
			Assert.Equal( 30f, right.Position );
			Assert.True( scene.Knights.All( Play.Seated ) );
			Assert.False( scene.RoundOver.gameObject.activeSelf );
			Assert.Equal( lost, Play.Stumps( right ) );

			Play.Tap( scene, 30f, 6, KeyCode.A );
			Play.FinishRound( scene );
			Assert.True( scene.LeftWon.activeSelf );
			// A second loss adds a second stump, so lost parts add up across rounds.
			Assert.Equal( 2, Play.Stumps( right ).Count );
		}
	}
}
