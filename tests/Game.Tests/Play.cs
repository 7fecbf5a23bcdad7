using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in's world is static: one test at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Game.Tests
{
	// Builds the example's scene in a new world and plays it frame by frame, pressing keys as a player would.
	public static class Play
	{
		/// <summary>
		/// Every step is one 60 fps frame, so tests count a second as 60 frames.
		/// </summary>
		public const float Frame = 1f / 60f;

		public static void NewWorld()
		{
			Engine.Reset();
			// Locator's static flag outlives the destroyed world, as it would across a second scene load in Unity.
			typeof( Locator ).GetField( "_Initialized", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, false );
			// A fixed seed makes anything drawn from UnityEngine.Random repeat from test to test.
			UnityEngine.Random.seed = 7;
		}

		public static JoustScene Scene()
		{
			NewWorld();
			var scene = JoustScene.Build();
			// One frame, so the scene's first update has run before a test looks.
			Frames( 1 );
			return scene;
		}

		public static void Frames( int count )
		{
			for ( int i = 0; i < count; i++ )
				Engine.Step( Frame );
		}

		// Each key is pressed for its own frame.
		public static void Press( params KeyCode[] keys )
		{
			foreach ( var key in keys )
			{
				Engine.Press( key );
				Engine.Step( Frame );
			}
		}

		public static void Until( Func<bool> condition, int maxFrames = 60 * 60 )
		{
			// The condition is checked before each step; if it already holds, no frame runs. The
			// default limit of 3600 frames is one minute.
			for ( int i = 0; !condition(); i++ )
			{
				Assert.True( i < maxFrames, "the game did not get there in time" );
				Engine.Step( Frame );
			}
		}

		// From the title: versus (both players ready up) or solo (the left player readies up), until the run begins.
		public static void BeginRound( JoustScene scene, bool solo = false )
		{
			if ( scene.Title.gameObject.activeSelf )
				Press( solo ? KeyCode.Alpha1 : KeyCode.Alpha2 );
			Until( () => scene.InputPrompt.gameObject.activeSelf );
			// A readies the left player and L the right.
			Press( KeyCode.A );
			if ( !solo )
				Press( KeyCode.L );
			Until( () => scene.Battle.gameObject.activeSelf );
		}

		// Taps the keys (together) every few frames while the knights are farther apart than the distance.
		public static void Tap( JoustScene scene, float untilDistance, int everyFrames, params KeyCode[] keys )
		{
			for ( int i = 0; scene.Controller.PlayerDistance > untilDistance; i++ )
			{
				// Keys are pressed on frame 0, then every everyFrames frames.
				if ( i % everyFrames == 0 )
				{
					foreach ( var key in keys )
						Engine.Press( key );
				}
				Engine.Step( Frame );
			}
		}

		public static void FinishRound( JoustScene scene )
		{
			Until( () => scene.RoundOver.gameObject.activeSelf );
		}

		public static bool Seated( PlayerKnight knight )
		{
			// A knight counts as seated while it is still parented.
			return knight.Knight.transform.parent != null;
		}

		// The parts a knight and its horse have lost: the stumps shown.
		public static List<string> Stumps( PlayerKnight knight )
		{
			return knight.GetComponentsInChildren<SkinnedMeshRenderer>( true )
				.Concat( knight.Knight.GetComponentsInChildren<SkinnedMeshRenderer>( true ) )
				.Where( r => r.enabled && r.name.EndsWith( "Stump" ) ).Select( r => r.name ).Distinct().ToList();
		}
	}
}
