// Stand-in for Unity's engine (UnityEngine): the player loop, time and keyboard, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	// The host's side of the engine: it runs the frames and presses the keys.
	public static class Engine
	{
		internal static int frameCount { get; private set; }

		// Presses a key for the next frame.
		public static void Press( KeyCode key ) { Input._pending.Add( key ); }

		// One frame: time, physics, pending Starts, Updates, due Invokes, coroutines, then OnPreCull on the enabled cameras.
		public static void Step( float deltaTime )
		{
			frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input._down = Input._pending;
			Input._pending = new HashSet<KeyCode>();

			foreach ( var source in World.Live<AudioSource>() )
				source.Advance( deltaTime );
			Physics.Step( Time.deltaTime );

			while ( World.PendingStart.Count > 0 )
			{
				var pending = World.PendingStart.OrderBy( b => b._id ).ToList();
				World.PendingStart.Clear();
				foreach ( var behaviour in pending )
				{
					if ( behaviour._started || !World.Runs( behaviour ) )
						continue;
					behaviour._started = true;
					World.Send( behaviour, "Start" );
				}
			}

			foreach ( var behaviour in World.Live<MonoBehaviour>().Where( b => b._started && World.Runs( b ) ).ToList() )
			{
				if ( World.Runs( behaviour ) )
					World.Send( behaviour, "Update" );
			}

			foreach ( var invocation in World.Invokes.Where( i => i.Due <= Time.time ).ToList() )
			{
				World.Invokes.Remove( invocation );
				if ( !invocation.Target._destroyed )
					World.Send( invocation.Target, invocation.Method );
			}

			foreach ( var routine in World.Coroutines.ToList() )
			{
				if ( routine._resumeFrame <= frameCount && routine._resumeTime <= Time.time && World.Coroutines.Contains( routine ) )
					World.Advance( routine );
			}

			foreach ( var camera in World.Live<Camera>().Where( World.Runs ).ToList() )
				World.SendToObject( camera.gameObject, "OnPreCull" );
		}

		// Destroys every object: a new, empty world.
		public static void Reset()
		{
			foreach ( var go in World.Objects.Where( o => o.transform._parent == null ).ToList() )
				World.Destroy( go );
			World.Objects.Clear();
			World.Components.Clear();
			World.PendingStart.Clear();
			World.Invokes.Clear();
			World.Coroutines.Clear();
			Physics.Clear();
			Input._down.Clear();
			Input._pending.Clear();
			Time.time = 0f;
			Time.timeScale = 1f;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1f;
	}

	public enum KeyCode
	{
		/// <summary>
		/// Only these keys exist in this stub, with the same numbers Unity gives them; Unity's
		/// KeyCode has many more.
		/// </summary>
		None = 0, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	// A key pressed by the host is down for one frame.
	public static class Input
	{
		internal static HashSet<KeyCode> _pending = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> _down = new HashSet<KeyCode>();

		public static bool GetKeyDown( KeyCode key ) { return _down.Contains( key ); }
		/// <summary>
		/// Here this is true only on the frame a key was pressed, the same as GetKeyDown. Unity's
		/// GetKey stays true on every frame the key is held.
		/// </summary>
		public static bool GetKey( KeyCode key ) { return _down.Contains( key ); }
		public static bool anyKeyDown { get { return _down.Count > 0; } }
	}

	internal static class World
	{
		internal struct Invocation
		{
			public MonoBehaviour Target;
			public string Method;
			public float Due;
		}

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Component> Components = new List<Component>();
		internal static readonly List<Behaviour> PendingStart = new List<Behaviour>();
		internal static readonly List<Invocation> Invokes = new List<Invocation>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
		private static int _nextId;

		internal static IEnumerable<T> Live<T>() where T : Component
		{
			return Components.OfType<T>().Where( c => !c._destroyed ).ToList();
		}

		internal static bool Runs( Behaviour behaviour )
		{
			return !behaviour._destroyed && behaviour._enabled && behaviour.gameObject.activeInHierarchy;
		}

		internal static void Attach( GameObject go, Component component )
		{
			component._gameObject = go;
			component._id = ++_nextId;
			go._components.Add( component );
			Components.Add( component );
		}

		internal static void ActiveChanged( GameObject go, bool before )
		{
			bool now = go.activeInHierarchy;
			if ( now != before )
				Walk( go.transform, now, true );
		}

		private static void Walk( Transform t, bool activate, bool root )
		{
			if ( !root && !t.gameObject._activeSelf )
				return;
			foreach ( var component in t.gameObject._components.ToList() )
			{
				if ( activate )
				{
					Activate( component );
				}
				else if ( component is Behaviour behaviour )
				{
					if ( behaviour._enabled )
						Disable( behaviour );
					Coroutines.RemoveAll( c => c._owner == behaviour );
				}
			}
			foreach ( var child in t._children.ToList() )
				Walk( child, activate, false );
		}

		internal static void Activate( Component component )
		{
			var behaviour = component as Behaviour;
			if ( behaviour == null )
				return;
			if ( !behaviour._awoken )
			{
				behaviour._awoken = true;
				Send( behaviour, "Awake" );
			}
			if ( Runs( behaviour ) )
				Enable( behaviour );
		}

		internal static void Enable( Behaviour behaviour )
		{
			behaviour.OnEngineEnable();
			Send( behaviour, "OnEnable" );
			if ( !behaviour._started )
				PendingStart.Add( behaviour );
		}

		internal static void Disable( Behaviour behaviour )
		{
			Send( behaviour, "OnDisable" );
			behaviour.OnEngineDisable();
		}

		internal static void Destroy( Object obj )
		{
			if ( obj == null )
				return;
			var go = obj as GameObject;
			if ( go != null )
			{
				foreach ( var child in go.transform._children.ToList() )
					Destroy( child.gameObject );
				foreach ( var attached in go._components.ToList() )
					Destroy( attached );
				if ( go.transform._parent != null )
					go.transform._parent._children.Remove( go.transform );
				Objects.Remove( go );
				go._destroyed = true;
				return;
			}
			var behaviour = obj as Behaviour;
			if ( behaviour != null && behaviour._awoken )
			{
				if ( Runs( behaviour ) )
					Disable( behaviour );
				Coroutines.RemoveAll( c => c._owner == behaviour );
				Send( behaviour, "OnDestroy" );
			}
			var component = (Component)obj;
			if ( !( component is Transform ) )
				component.gameObject._components.Remove( component );
			Components.Remove( component );
			component._destroyed = true;
		}

		// Messages are found by name at any access level; an override is called once.
		internal static void Send( Behaviour behaviour, string message, params object[] args )
		{
			var type = behaviour.GetType();
			if ( !_messages.TryGetValue( ( type, message ), out var method ) )
			{
				for ( var t = type; method == null && t != null && t != typeof( MonoBehaviour ); t = t.BaseType )
				{
					method = t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly )
						.FirstOrDefault( m => m.Name == message && m.GetParameters().Length == args.Length );
				}
				_messages[ ( type, message ) ] = method;
			}
			if ( method == null )
				return;
			try
			{
				method.Invoke( behaviour, args );
			}
			catch ( TargetInvocationException e )
			{
				ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
			}
		}

		internal static void SendToObject( GameObject go, string message, params object[] args )
		{
			foreach ( var behaviour in go._components.OfType<MonoBehaviour>().ToList() )
			{
				if ( Runs( behaviour ) )
					Send( behaviour, message, args );
			}
		}

		internal static Coroutine StartCoroutine( MonoBehaviour owner, IEnumerator routine )
		{
			if ( !owner.gameObject.activeInHierarchy )
				return null;
			var coroutine = new Coroutine { _owner = owner, _routine = routine };
			Coroutines.Add( coroutine );
			Advance( coroutine );
			return coroutine;
		}

		internal static void StopCoroutine( Coroutine coroutine )
		{
			Coroutines.Remove( coroutine );
		}

		// Runs a coroutine to its next yield: null waits a frame, WaitForSeconds waits in scaled time.
		internal static void Advance( Coroutine coroutine )
		{
			if ( !coroutine._routine.MoveNext() )
			{
				Coroutines.Remove( coroutine );
				return;
			}
			// A yield of anything other than WaitForSeconds, such as a nested Coroutine, resumes
			// on the next frame here, whereas Unity waits for the nested coroutine to finish.
			var wait = coroutine._routine.Current as WaitForSeconds;
			coroutine._resumeFrame = Engine.frameCount + 1;
			coroutine._resumeTime = wait == null ? 0f : Time.time + wait._seconds;
		}
	}
}
