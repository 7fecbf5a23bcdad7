/*
 * Exercises the PelviVio library through its own calls, outside the jousting scene. Tests of the
 * locator and the pool first call Play.NewWorld, which resets the engine's static world and the
 * locator's static flag. The pool test shows spawn and recycle running through the locator: a
 * spawned copy's behaviours become findable, and a recycled copy's are no longer found.
 */
using System.Collections.Generic;
using System.Reflection;
using PelviVio.Extensions;
using PelviVio.Pooling;
using PelviVio.Serialization;
using PelviVio.Types;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The studio's library (PelviVio) through its public calls.
	public class LibraryTests
	{
		[Fact]
		public void RangeSettersKeepTheMinimumAtMostTheMaximum()
		{
			var range = new RangeFloat( 0f, 1f );
			// Raising Minimum to 5 above the Maximum of 1 drags the Maximum up to 5; lowering
			// Maximum to 2 then pulls the Minimum down to 2.
			range.Minimum = 5f;
			Assert.Equal( 5f, range.Maximum );
			range.Maximum = 2f;
			Assert.Equal( 2f, range.Minimum );

			var ints = new RangeInt( 0, 1 );
			// Maximum -3 below the minimum of 0 pulls the minimum down to -3.
			ints.Maximum = -3;
			Assert.Equal( -3, ints.Minimum );
		}

		[Fact]
		public void RangesContainWrapClampAndStep()
		{
			var range = new RangeFloat( 10f, 20f );
			// Float ranges include both ends, while RangeInt excludes its maximum: 20 is outside
			// 10..20.
			Assert.True( range.Contains( 10f ) && range.Contains( 20f ) );
			// Length 10: Repeat wraps 27 to 10 + (27 - 10) mod 10 = 17, while PingPong bounces
			// back 7 from 20 to 13.
			Assert.Equal( 17f, range.Repeat( 27f ), 4 );
			Assert.Equal( 13f, range.PingPong( 27f ), 4 );
			Assert.Equal( 20f, range.Clamp( 25f ) );
			// Three steps over 10..20 are 10, 15 and 20, so step 1 gives 15; a single step gives
			// the midpoint 15, and step 9 of 3 is held at the maximum 20.
			Assert.Equal( 15f, range.ValueAtStep( 1, 3 ) );
			Assert.Equal( 15f, range.ValueAtStep( 0, 1 ) );
			Assert.Equal( 20f, range.ValueAtStep( 9, 3 ) );

			var ints = new RangeInt( 10, 20 );
			Assert.True( ints.Contains( 10 ) );
			Assert.False( ints.Contains( 20 ) );
			// The int range wraps and bounces the same way, and Clamp raises 5 to the minimum, 10.
			Assert.Equal( 17, ints.Repeat( 27 ) );
			Assert.Equal( 13, ints.PingPong( 27 ) );
			Assert.Equal( 10, ints.Clamp( 5 ) );
		}

		[Fact]
		public void RangesAndRandomsRoundTripThroughJson()
		{
			var pool = new JsonPool();
			IJsonSerializable range = new RangeFloat( 1.5f, 2.5f );
			IJsonSerializable rangeCopy = new RangeFloat();
			// Each value writes itself into an element from the shared JsonPool and a
			// default-built copy reads it back; the copies must then compare equal to the
			// originals.
			rangeCopy.FromJsonElement( range.ToJsonElement( pool ) );
			Assert.Equal( range, rangeCopy );

			IJsonSerializable ints = new RangeInt( -4, 9 );
			IJsonSerializable intsCopy = new RangeInt();
			intsCopy.FromJsonElement( ints.ToJsonElement( pool ) );
			Assert.Equal( ints, intsCopy );

			var random = new RetroRandom( 123456789 );
			// One draw moves the generator past its seed, so the copy's Value matches only if the
			// current state is written.
			random.Range( 0, 10 );
			var randomCopy = new RetroRandom( 0 );
			( (IJsonSerializable)randomCopy ).FromJsonElement( ( (IJsonSerializable)random ).ToJsonElement( pool ) );
			Assert.Equal( random.Value, randomCopy.Value );
		}

		[Fact]
		public void ARetroRandomRepeatsItsSequenceAndLeavesTheGlobalRandomAlone()
		{
			// The global seed is set first so the last assertion can show that RetroRandom draws
			// leave it at 99.
			UnityEngine.Random.seed = 99;
			var a = new RetroRandom( 5 );
			var b = new RetroRandom( 5 );
			// Two generators from seed 5 give the same mixed sequence of int, state, float and
			// sphere point.
			var first = new List<object> { a.Range( 0, 100 ), a.Value, a.Range( -1f, 1f ), a.PointOnSphere( 2f ) };
			var second = new List<object> { b.Range( 0, 100 ), b.Value, b.Range( -1f, 1f ), b.PointOnSphere( 2f ) };

			Assert.Equal( first, second );
			Assert.NotEqual( 5, a.Seed );
			Assert.Equal( 99, UnityEngine.Random.seed );
		}

		[Fact]
		public void ListExtensionsRemoveWithoutShiftingAndRefuseEmptyLists()
		{
			var list = new List<int> { 1, 2, 3, 4 };
			// The last item moves into the removed slot: removing index 1 from 1, 2, 3, 4 gives 1,
			// 4, 3, with no shifting.
			list.RemoveAtUnsorted( 1 );
			Assert.Equal( new[] { 1, 4, 3 }, list );

			var random = new RetroRandom( 3 );
			var sorted = new List<int> { 1, 2, 3, 4, 5 };
			// Takes an item chosen with the given RetroRandom and keeps the rest in ascending
			// order.
			int taken = sorted.RandomAndRemove( random );
			Assert.DoesNotContain( taken, sorted );
			Assert.Equal( 4, sorted.Count );
			Assert.True( sorted.TrueForAll( x => x != taken ) && IsAscending( sorted ) );

			var unsorted = new List<int> { 1, 2, 3, 4, 5 };
			int removed = unsorted.RandomAndRemoveUnsorted();
			Assert.Equal( 4, unsorted.Count );
			Assert.DoesNotContain( removed, unsorted );
			// The gap is filled by the last item: taking value v from 1..5 empties index v - 1,
			// which now holds 5 unless 5 itself was taken.
			if ( removed != 5 )
				Assert.Equal( 5, unsorted[ removed - 1 ] );

			// On an empty list both calls throw InvalidOperationException.
			Assert.Throws<System.InvalidOperationException>( () => new List<int>().RemoveAtUnsorted( 0 ) );
			Assert.Throws<System.InvalidOperationException>( () => new List<int>().Random() );
		}

		/// <summary>
		/// True when no item is smaller than the one before it; empty and one-item lists count as
		/// ascending.
		/// </summary>
		private static bool IsAscending( List<int> list )
		{
			for ( int i = 1; i < list.Count; i++ )
			{
				if ( list[ i ] < list[ i - 1 ] )
					return false;
			}
			return true;
		}

		[Fact]
		public void ClearKeysEmptiesACurve()
		{
			var curve = new AnimationCurve( new Keyframe( 0f, 0f ), new Keyframe( 0.5f, 1f ), new Keyframe( 1f, 0f ) );
			// Leaves the three-key curve with no keys.
			curve.ClearKeys();
			Assert.Equal( 0, curve.length );
		}

		[Fact]
		public void TheLocatorFindsByTypeAndTagAndSkipsWhatIsGone()
		{
			Play.NewWorld();
			var locator = Locator.Get();
			// Get returns the same instance on each call.
			Assert.Same( locator, Locator.Get() );
			var first = new GameObject( "First" ).AddComponent<PlayerInput>();
			// Only the second object gets the Player2 tag, so LocateWithTag can tell the two
			// apart.
			var second = new GameObject( "Second" ) { tag = GameTags.Player2 }.AddComponent<PlayerInput>();
			locator.Register( first );
			locator.Register( second );

			Assert.Same( first, locator.Locate<PlayerInput>() );
			Assert.Same( second, locator.LocateWithTag<PlayerInput>( GameTags.Player2 ) );
			var all = new List<PlayerInput>();
			locator.LocateAll( all );
			// LocateAll fills the given list in registration order.
			Assert.Equal( new[] { first, second }, all );

			locator.Deregister( first );
			Assert.Same( second, locator.Locate<PlayerInput>() );
			Object.Destroy( second.gameObject );
			// The destroyed object was never deregistered, yet Locate skips it and gives null.
			Assert.Null( locator.Locate<PlayerInput>() );
		}

		// A Locatable in a pooled prefab registers its copy's behaviours on spawn and deregisters them on recycle.
		[Fact]
		public void ThePoolReusesRecycledCopiesAndTellsTheirComponents()
		{
			Play.NewWorld();
			var pool = new GameObject( "Pool" ).AddComponent<PoolManager>();
			var prefab = new GameObject( "Marker" );
			prefab.SetActive( false );
			var input = prefab.AddComponent<PlayerInput>();
			// The field is private, so reflection sets the PlayerInput as the behaviour the
			// Locatable registers.
			typeof( Locatable ).GetField( "m_Behaviours", BindingFlags.Instance | BindingFlags.NonPublic )
				.SetValue( prefab.AddComponent<Locatable>(), new MonoBehaviour[] { input } );

			var copy = pool.Spawn( prefab );
			Assert.True( copy.activeSelf );
			Assert.False( prefab.activeSelf );
			Assert.Same( copy.GetComponent<PlayerInput>(), Locator.Get().Locate<PlayerInput>() );
			copy.transform.localPosition = new Vector3( 1f, 2f, 3f );
			// The copy is separate from the prefab: moving it leaves the prefab at the origin.
			Assert.Equal( Vector3.zero, prefab.transform.localPosition );

			pool.Recycle( copy );
			Assert.False( copy.activeSelf );
			Assert.Null( Locator.Get().Locate<PlayerInput>() );

			// The next spawn reuses the recycled copy and registers it again; the spawn after
			// that, with no recycled copy left, makes a new one.
			Assert.Same( copy, pool.Spawn( prefab ) );
			Assert.Same( copy.GetComponent<PlayerInput>(), Locator.Get().Locate<PlayerInput>() );
			Assert.NotSame( copy, pool.Spawn( prefab ) );
		}
	}
}
