// Stand-in for Unity's engine (UnityEngine): the math types the game calls, written from its callers.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float x, float y ) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2( 0f, 0f ); } }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3( 0f, 0f, 0f ); } }
		public static Vector3 one { get { return new Vector3( 1f, 1f, 1f ); } }
		public static Vector3 up { get { return new Vector3( 0f, 1f, 0f ); } }
		public static Vector3 down { get { return new Vector3( 0f, -1f, 0f ); } }
		public static Vector3 left { get { return new Vector3( -1f, 0f, 0f ); } }
		public static Vector3 forward { get { return new Vector3( 0f, 0f, 1f ); } }

		public float magnitude { get { return (float)Math.Sqrt( x * x + y * y + z * z ); } }

		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator -( Vector3 a ) { return new Vector3( -a.x, -a.y, -a.z ); }
		public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
		public static Vector3 operator *( float d, Vector3 a ) { return a * d; }
		public static Vector3 operator /( Vector3 a, float d ) { return new Vector3( a.x / d, a.y / d, a.z / d ); }

		public static float Distance( Vector3 a, Vector3 b ) { return ( a - b ).magnitude; }
		public static Vector3 Min( Vector3 a, Vector3 b ) { return new Vector3( Math.Min( a.x, b.x ), Math.Min( a.y, b.y ), Math.Min( a.z, b.z ) ); }
		public static Vector3 Max( Vector3 a, Vector3 b ) { return new Vector3( Math.Max( a.x, b.x ), Math.Max( a.y, b.y ), Math.Max( a.z, b.z ) ); }
		public static Vector3 Scale( Vector3 a, Vector3 b ) { return new Vector3( a.x * b.x, a.y * b.y, a.z * b.z ); }

		public static Vector3 Lerp( Vector3 a, Vector3 b, float t )
		{
			return a + ( b - a ) * Mathf.Clamp01( t );
		}

		public static Vector3 MoveTowards( Vector3 current, Vector3 target, float maxDistanceDelta )
		{
			Vector3 delta = target - current;
			float distance = delta.magnitude;
			if ( distance <= maxDistanceDelta || distance == 0f )
				return target;
			return current + delta / distance * maxDistanceDelta;
		}

		public override string ToString()
		{
			return "(" + x.ToString( "F1" ) + ", " + y.ToString( "F1" ) + ", " + z.ToString( "F1" ) + ")";
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion( 0f, 0f, 0f, 1f ); } }

		// Unity's order: around z, then x, then y.
		public static Quaternion Euler( float x, float y, float z )
		{
			return AngleAxis( y, 1 ) * AngleAxis( x, 0 ) * AngleAxis( z, 2 );
		}

		private static Quaternion AngleAxis( float degrees, int axis )
		{
			float half = degrees * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin( half );
			return new Quaternion( axis == 0 ? s : 0f, axis == 1 ? s : 0f, axis == 2 ? s : 0f, (float)Math.Cos( half ) );
		}

		public static Quaternion Inverse( Quaternion q )
		{
			return new Quaternion( -q.x, -q.y, -q.z, q.w );
		}

		public static Quaternion Lerp( Quaternion a, Quaternion b, float t )
		{
			t = Mathf.Clamp01( t );
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
			var q = new Quaternion( a.x + ( sign * b.x - a.x ) * t, a.y + ( sign * b.y - a.y ) * t,
				a.z + ( sign * b.z - a.z ) * t, a.w + ( sign * b.w - a.w ) * t );
			float m = (float)Math.Sqrt( q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w );
			return new Quaternion( q.x / m, q.y / m, q.z / m, q.w / m );
		}

		public static Quaternion operator *( Quaternion a, Quaternion b )
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );
		}

		public static Vector3 operator *( Quaternion q, Vector3 v )
		{
			var r = q * new Quaternion( v.x, v.y, v.z, 0f ) * Inverse( q );
			return new Vector3( r.x, r.y, r.z );
		}
	}

	public struct Matrix4x4
	{
		[System.Runtime.CompilerServices.InlineArray( 16 )]
		private struct Elements
		{
			private float _element;
		}

		private Elements _m;

		public float this[ int row, int column ]
		{
			get { return _m[ row * 4 + column ]; }
			set { _m[ row * 4 + column ] = value; }
		}

		public static Matrix4x4 identity
		{
			get
			{
				var m = new Matrix4x4();
				for ( int i = 0; i < 4; i++ )
					m[ i, i ] = 1f;
				return m;
			}
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;

		public static float Sin( float f ) { return (float)Math.Sin( f ); }
		public static float Cos( float f ) { return (float)Math.Cos( f ); }
		public static float Tan( float f ) { return (float)Math.Tan( f ); }
		public static float Abs( float f ) { return Math.Abs( f ); }
		public static float Min( float a, float b ) { return Math.Min( a, b ); }
		public static float Max( float a, float b ) { return Math.Max( a, b ); }
		public static float Clamp( float value, float min, float max ) { return value < min ? min : value > max ? max : value; }
		public static int Clamp( int value, int min, int max ) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01( float value ) { return Clamp( value, 0f, 1f ); }
		public static float Lerp( float a, float b, float t ) { return a + ( b - a ) * Clamp01( t ); }

		public static float LerpAngle( float a, float b, float t )
		{
			float delta = Repeat( b - a, 360f );
			if ( delta > 180f )
				delta -= 360f;
			return a + delta * Clamp01( t );
		}

		public static float MoveTowards( float current, float target, float maxDelta )
		{
			if ( Math.Abs( target - current ) <= maxDelta )
				return target;
			return current + Math.Sign( target - current ) * maxDelta;
		}

		public static float Repeat( float t, float length )
		{
			return Clamp( t - (float)Math.Floor( t / length ) * length, 0f, length );
		}

		public static float PingPong( float t, float length )
		{
			return length - Math.Abs( Repeat( t, length * 2f ) - length );
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color( float r, float g, float b ) : this( r, g, b, 1f ) { }
		public Color( float r, float g, float b, float a ) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color Lerp( Color a, Color b, float t )
		{
			t = Mathf.Clamp01( t );
			return new Color( a.r + ( b.r - a.r ) * t, a.g + ( b.g - a.g ) * t, a.b + ( b.b - a.b ) * t, a.a + ( b.a - a.a ) * t );
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator LayerMask( int value ) { return new LayerMask { value = value }; }
		public static implicit operator int( LayerMask mask ) { return mask.value; }
	}

	// One 32-bit state that moves on at each draw, so that a caller can read it back as the seed.
	public static class Random
	{
		/// <summary>
		/// A given seed yields a different sequence here than in Unity, whose generator is not the
		/// one below.
		/// </summary>
		private static uint _state = (uint)Environment.TickCount;

		public static int seed
		{
			get { return (int)_state; }
			set { _state = (uint)value; }
		}

		private static uint Next()
		{
			_state = unchecked( _state * 1664525u + 1013904223u );
			uint z = _state;
			z = unchecked( ( z ^ ( z >> 16 ) ) * 0x45d9f3bu );
			return z ^ ( z >> 16 );
		}

		public static float value { get { return ( Next() >> 8 ) / 16777215f; } }

		public static float Range( float min, float max ) { return min + ( max - min ) * value; }

		public static int Range( int min, int max )
		{
			if ( max <= min )
				return min;
			return (int)( min + (long)( Next() % (ulong)( (long)max - min ) ) );
		}

		public static Quaternion rotation
		{
			get
			{
				float u = value, v = value * 2f * Mathf.PI, w = value * 2f * Mathf.PI;
				float a = (float)Math.Sqrt( 1f - u ), b = (float)Math.Sqrt( u );
				return new Quaternion( a * Mathf.Sin( v ), a * Mathf.Cos( v ), b * Mathf.Sin( w ), b * Mathf.Cos( w ) );
			}
		}
	}
}
