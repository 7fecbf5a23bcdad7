// The host's player loop: 60 frames a second in real time, each typed key fed to the next frame,
// a line printed whenever what a player would see changes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Game;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		/// <summary>
		/// Every Step gets exactly 1/60 s (about 0.0167 s) of game time, however long the frame
		/// really took. The sleep below only paces the loop to the wall clock.
		/// </summary>
		private const float FrameTime = 1f / 60f;

		public static void Main()
		{
			var keys = new ConcurrentQueue<KeyCode>();
			var quit = false;
			new Thread( () => quit = ReadKeys( keys ) ) { IsBackground = true }.Start();

			Console.WriteLine( "The joust. Keys: 1 solo, 2 versus, B breakdown; tap A (left knight) and L (right knight); Escape quits." );
			var scene = JoustScene.Build();
			var clock = Stopwatch.StartNew();
			string screen = null;
			double nextStatus = 0;
			for ( long frame = 1; !quit; frame++ )
			{
				KeyCode key;
				// At most one key is taken per frame, so keys typed faster than 60 a second queue
				// up and reach successive frames.
				if ( keys.TryDequeue( out key ) )
					Engine.Press( key );
				Engine.Step( FrameTime );

				var now = Screen( scene );
				if ( now != screen )
				{
					Console.WriteLine( "[" + clock.Elapsed.TotalSeconds.ToString( "F1" ) + "s] screen: " + now );
					screen = now;
				}
				// Status lines print while the battle dialog is open, at most once per half second
				// of real time.
				if ( scene.Battle.gameObject.activeSelf && clock.Elapsed.TotalSeconds >= nextStatus )
				{
					Console.WriteLine( "    " + string.Join( "  |  ", scene.Knights.Select( ( k, i ) => Status( i == 0 ? "left" : "right", k ) ) ) );
					nextStatus = clock.Elapsed.TotalSeconds + 0.5;
				}

				// Frame n is due n/60 s after start, so frame 120 is due at 2.0 s. A loop that
				// falls behind skips the sleep and runs frames back to back until it catches up.
				var wait = frame * FrameTime - clock.Elapsed.TotalSeconds;
				if ( wait > 0 )
					Thread.Sleep( TimeSpan.FromSeconds( wait ) );
			}
		}

		// The open dialogs, as a player sees them.
		public static string Screen( JoustScene scene )
		{
			var open = new List<string>();
			if ( scene.Title.gameObject.activeSelf )
				open.Add( "title (1 solo, 2 versus, B breakdown)" );
			if ( scene.Breakdown.gameObject.activeSelf )
				open.Add( "breakdown (any key returns)" );
			if ( scene.InputPrompt.gameObject.activeSelf )
				open.Add( "ready-up (A left, L right)" );
			if ( scene.Fight.gameObject.activeSelf )
				open.Add( "fight" );
			if ( scene.Battle.gameObject.activeSelf )
				open.Add( "battle" );
			if ( scene.RoundOver.gameObject.activeSelf )
				open.Add( "round over: " + ( scene.LeftWon.activeSelf ? "left knight won" : scene.RightWon.activeSelf ? "right knight won" : "draw" ) );
			return string.Join( ", ", open );
		}

		private static string Status( string side, PlayerKnight knight )
		{
			return side + " x=" + knight.Position.ToString( "F1" ) + " speed=" + knight.Speed.ToString( "F1" )
				+ ( knight.IsStrong ? " strong" : " weak" ) + ( knight.Knight.transform.parent != null ? " seated" : " unseated" );
		}

		// Reads typed keys until Escape or the end of redirected input; returns true to quit.
		private static bool ReadKeys( ConcurrentQueue<KeyCode> keys )
		{
			while ( true )
			{
				// Redirected input is read one character at a time, and Read gives -1 at its end.
				// At a console, ReadKey(true) gives the typed character without echoing it.
				int c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey( true ).KeyChar;
				if ( c < 0 || c == 27 )
					return true;
				c = char.ToLowerInvariant( (char)c );
				// Lowercasing first turns 'A' (65) into 'a' (97), which casts straight to
				// KeyCode.A. '1' (49) becomes Alpha1 and '\r' (13) becomes Return.
				if ( ( c >= 'a' && c <= 'z' ) || ( c >= '0' && c <= '9' ) || c == ' ' || c == '\r' )
					keys.Enqueue( (KeyCode)c );
			}
		}
	}
}
