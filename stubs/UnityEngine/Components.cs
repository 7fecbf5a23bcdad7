// Stand-in for Unity's engine (UnityEngine): audio without sound, animation parameters and curves, cameras
// without rendering, renderers, particles and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage( AttributeTargets.Field )]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage( AttributeTargets.Field )]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage( AttributeTargets.Field )]
	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// This stub drops both bounds; Unity's RangeAttribute keeps them in its min and max
		/// fields.
		/// </summary>
		public RangeAttribute( float min, float max ) { }
	}

	[AttributeUsage( AttributeTargets.Class )]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent( Type type ) { }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create( string name, int lengthSamples, int channels, int frequency, bool stream )
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	// Plays no sound: it keeps the clip's time, in real time, until the clip's length.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		private float _volume = 1f;
		public bool playOnAwake = true;
		public float time;
		[NonSerialized] private bool _playing;

		public bool isPlaying { get { return _playing; } }
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01( value ); } }

		public void Play()
		{
			time = 0f;
			_playing = clip != null;
		}

		public void Stop()
		{
			time = 0f;
			_playing = false;
		}

		internal void Advance( float deltaTime )
		{
			if ( !_playing )
				return;
			time += deltaTime;
			if ( time >= clip.length )
				Stop();
		}

		internal override void OnEngineEnable()
		{
			if ( playOnAwake )
				Play();
		}

		internal override void OnEngineDisable() { Stop(); }
	}

	// Runs no clips: it keeps the parameters that the scripts set.
	public class Animator : Behaviour
	{
		[NonSerialized] private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

		/// <summary>
		/// Uses string.GetHashCode, which .NET may randomize per process, so ids are not stable
		/// across runs as Unity's StringToHash ids are.
		/// </summary>
		public static int StringToHash( string name ) { return name.GetHashCode(); }

		public void SetFloat( int id, float value, float dampTime, float deltaTime )
		{
			_floats.TryGetValue( id, out var current );
			_floats[ id ] = dampTime > 0f ? Mathf.Lerp( current, value, deltaTime / dampTime ) : value;
		}

		// No state machine runs here for a trigger to move on.
		public void SetTrigger( int id ) { }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe( float time, float value ) { this.time = time; this.value = value; }
	}

	// Keys in time order, evaluated linearly between them and held at the ends.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve( params Keyframe[] keys ) { this.keys = keys; }

		public static AnimationCurve Linear( float timeStart, float valueStart, float timeEnd, float valueEnd )
		{
			return new AnimationCurve( new Keyframe( timeStart, valueStart ), new Keyframe( timeEnd, valueEnd ) );
		}

		public int length { get { return keys.Length; } }

		public void RemoveKey( int index )
		{
			keys = keys.Where( ( k, i ) => i != index ).ToArray();
		}

		public float Evaluate( float time )
		{
			if ( keys.Length == 0 )
				return 0f;
			if ( time <= keys[ 0 ].time )
				return keys[ 0 ].value;
			for ( int i = 1; i < keys.Length; i++ )
			{
				if ( time <= keys[ i ].time )
				{
					Keyframe a = keys[ i - 1 ], b = keys[ i ];
					return Mathf.Lerp( a.value, b.value, ( time - a.time ) / ( b.time - a.time ) );
				}
			}
			return keys[ keys.Length - 1 ].value;
		}
	}

	public enum CameraClearFlags { Skybox = 1 }

	public enum RenderingPath { UsePlayerSettings = -1 }

	// Renders nothing: it holds the view's settings and projection.
	public class Camera : Behaviour
	{
		public Rect rect = new Rect( 0f, 0f, 1f, 1f );
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float aspect = 16f / 9f;
		/// <summary>
		/// A plain field that keeps its default until a script assigns it; Unity's Camera computes
		/// it from field of view, aspect and clip planes unless one is set.
		/// </summary>
		public Matrix4x4 projectionMatrix;
		public float depth;
		public RenderTexture targetTexture;
		public bool allowHDR;
		public CameraClearFlags clearFlags;
		public Color backgroundColor;
		public int cullingMask;
		public RenderingPath renderingPath;
		public bool useOcclusionCulling;
	}

	public static class GL
	{
		public static Matrix4x4 modelview;
	}

	public class RenderTexture : Object { }

	public class Sprite : Object { }

	public class SkinnedMeshRenderer : Component
	{
		public bool enabled = true;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}

namespace UnityEngine.Audio
{
	// No mixer runs here: a snapshot has nothing to move to.
	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo( float timeToReach ) { }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>( T0 arg0 );
	public delegate void UnityAction<T0, T1>( T0 arg0, T1 arg1 );
	public delegate void UnityAction<T0, T1, T2>( T0 arg0, T1 arg1, T2 arg2 );

	[Serializable]
	public class UnityEvent<T0, T1>
	{
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = new Color( 1f, 1f, 1f );
		public float fillAmount = 1f;
	}

	public class Slider : Behaviour
	{
		private float _value;

		/// <summary>
		/// Clamped to 0..1 in this stub; Unity clamps to the slider's minValue and maxValue, which
		/// only default to 0 and 1.
		/// </summary>
		public float value { get { return _value; } set { _value = Mathf.Clamp01( value ); } }
	}
}
