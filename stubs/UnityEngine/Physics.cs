// Stand-in for Unity's engine (UnityEngine): sphere and axis-aligned box colliders, triggers, queries and falling bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool isTrigger;
		public Vector3 center;

		internal Vector3 WorldCenter { get { return transform.TransformPoint( center ); } }

		internal abstract bool OverlapsSphere( Vector3 point, float radius );

		// Distance along a normalized ray to this collider's surface, or -1 (as in Unity, a ray that starts inside misses).
		internal abstract float Cast( Vector3 origin, Vector3 direction );
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override bool OverlapsSphere( Vector3 point, float r )
		{
			// The radius is used as set, ignoring the transform's scale; Unity multiplies it by
			// the largest absolute axis of the object's world scale.
			return Vector3.Distance( WorldCenter, point ) <= radius + r;
		}

		internal override float Cast( Vector3 origin, Vector3 direction )
		{
			var offset = origin - WorldCenter;
			float b = offset.x * direction.x + offset.y * direction.y + offset.z * direction.z;
			float c = offset.magnitude * offset.magnitude - radius * radius;
			if ( c < 0f )
				return -1f;
			float discriminant = b * b - c;
			if ( b > 0f || discriminant < 0f )
				return -1f;
			return -b - (float)Math.Sqrt( discriminant );
		}
	}

	// A box kept aligned with the world's axes: a rotated box takes the extents that enclose it.
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal Vector3 HalfExtents
		{
			get
			{
				// Only rotation shapes the extents here, so size is used unscaled; Unity also
				// multiplies the box by the object's world scale.
				var r = transform.rotation;
				var x = r * new Vector3( size.x * 0.5f, 0f, 0f );
				var y = r * new Vector3( 0f, size.y * 0.5f, 0f );
				var z = r * new Vector3( 0f, 0f, size.z * 0.5f );
				return new Vector3( Math.Abs( x.x ) + Math.Abs( y.x ) + Math.Abs( z.x ),
					Math.Abs( x.y ) + Math.Abs( y.y ) + Math.Abs( z.y ),
					Math.Abs( x.z ) + Math.Abs( y.z ) + Math.Abs( z.z ) );
			}
		}

		internal override bool OverlapsSphere( Vector3 point, float radius )
		{
			var min = WorldCenter - HalfExtents;
			var max = WorldCenter + HalfExtents;
			var closest = Vector3.Min( Vector3.Max( point, min ), max );
			return Vector3.Distance( closest, point ) <= radius;
		}

		internal bool OverlapsBox( BoxCollider other )
		{
			var d = WorldCenter - other.WorldCenter;
			var h = HalfExtents + other.HalfExtents;
			return Math.Abs( d.x ) <= h.x && Math.Abs( d.y ) <= h.y && Math.Abs( d.z ) <= h.z;
		}

		internal override float Cast( Vector3 origin, Vector3 direction )
		{
			var min = WorldCenter - HalfExtents;
			var max = WorldCenter + HalfExtents;
			float near = float.MinValue, far = float.MaxValue;
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for ( int i = 0; i < 3; i++ )
			{
				if ( Math.Abs( d[ i ] ) < 1e-8f )
				{
					if ( o[ i ] < lo[ i ] || o[ i ] > hi[ i ] )
						return -1f;
					continue;
				}
				float t1 = ( lo[ i ] - o[ i ] ) / d[ i ], t2 = ( hi[ i ] - o[ i ] ) / d[ i ];
				near = Math.Max( near, Math.Min( t1, t2 ) );
				far = Math.Min( far, Math.Max( t1, t2 ) );
			}
			return near <= far && near >= 0f ? near : -1f;
		}
	}

	public enum ForceMode { VelocityChange = 2 }

	// A body that is not kinematic falls under gravity and moves by its velocity, coming to rest on what it meets.
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce( Vector3 force, ForceMode mode )
		{
			if ( !isKinematic )
				velocity = velocity + force;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3( 0f, -9.81f, 0f );

		private static readonly HashSet<(Collider, Collider)> _ignored = new HashSet<(Collider, Collider)>();
		private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision( Collider a, Collider b, bool ignore = true )
		{
			if ( ignore )
			{
				_ignored.Add( ( a, b ) );
				_ignored.Add( ( b, a ) );
			}
			else
			{
				_ignored.Remove( ( a, b ) );
				_ignored.Remove( ( b, a ) );
			}
		}

		public static Collider[] OverlapSphere( Vector3 position, float radius, int layerMask )
		{
			return Active( layerMask ).Where( c => c.OverlapsSphere( position, radius ) ).ToArray();
		}

		public static bool Raycast( Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask )
		{
			return Cast( Active( layerMask ), origin, direction, maxDistance, out hitInfo );
		}

		private static List<Collider> Active( int layerMask )
		{
			return World.Live<Collider>().Where( c => c.gameObject.activeInHierarchy && ( ( 1 << c.gameObject.layer ) & layerMask ) != 0 ).ToList();
		}

		private static bool Cast( IEnumerable<Collider> colliders, Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hitInfo )
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			direction = direction.normalized;
			foreach ( var collider in colliders )
			{
				float distance = collider.Cast( origin, direction );
				if ( distance >= 0f && distance <= maxDistance && distance < hitInfo.distance )
					hitInfo = new RaycastHit { point = origin + direction * distance, distance = distance, collider = collider };
			}
			return hitInfo.collider != null;
		}

		internal static void Clear()
		{
			_ignored.Clear();
			_touching.Clear();
		}

		internal static void Step( float deltaTime )
		{
			var colliders = Active( -1 );
			foreach ( var body in World.Live<Rigidbody>().Where( b => !b.isKinematic && b.gameObject.activeInHierarchy ) )
			{
				body.velocity = body.velocity + gravity * deltaTime;
				var move = body.velocity * deltaTime;
				var solid = colliders.Where( c => !c.isTrigger && !c.transform.IsChildOf( body.transform ) );
				RaycastHit hit;
				if ( Cast( solid, body.position, move, move.magnitude, out hit ) )
				{
					body.position = hit.point - move.normalized * 1e-3f;
					body.velocity = Vector3.zero;
				}
				else
				{
					body.position = body.position + move;
				}
			}

			var touching = new HashSet<(Collider, Collider)>();
			for ( int i = 0; i < colliders.Count; i++ )
			{
				for ( int j = i + 1; j < colliders.Count; j++ )
				{
					Collider a = colliders[ i ], b = colliders[ j ];
					// A pair raises OnTriggerEnter here when either collider is a trigger, with no
					// Rigidbody needed; Unity needs a Rigidbody on at least one of them. This stub
					// sends only OnTriggerEnter, while Unity also sends OnTriggerStay and
					// OnTriggerExit.
					if ( ( !a.isTrigger && !b.isTrigger ) || _ignored.Contains( ( a, b ) ) || !Overlap( a, b ) )
						continue;
					touching.Add( ( a, b ) );
					if ( _touching.Contains( ( a, b ) ) )
						continue;
					World.SendToObject( a.gameObject, "OnTriggerEnter", b );
					World.SendToObject( b.gameObject, "OnTriggerEnter", a );
				}
			}
			_touching = touching;
		}

		private static bool Overlap( Collider a, Collider b )
		{
			if ( a is SphereCollider sa )
				return b.OverlapsSphere( sa.WorldCenter, sa.radius );
			if ( b is SphereCollider sb )
				return a.OverlapsSphere( sb.WorldCenter, sb.radius );
			return ( (BoxCollider)a ).OverlapsBox( (BoxCollider)b );
		}
	}
}
