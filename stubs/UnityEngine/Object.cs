// Stand-in for Unity's engine (UnityEngine): the object model (objects, components, hierarchy, prefab copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum HideFlags { None = 0, NotEditable = 8 }

	public class Object
	{
		[NonSerialized] internal bool _destroyed;
		[NonSerialized] private string _name;

		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags;

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==( Object a, Object b )
		{
			bool aNull = (object)a == null || a._destroyed;
			bool bNull = (object)b == null || b._destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b ) { return !( a == b ); }

		public static void Destroy( Object obj ) { World.Destroy( obj ); }

		public static T Instantiate<T>( T original ) where T : Object
		{
			var source = original as GameObject ?? ( (Component)(Object)original ).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = CopyTree( source.transform, null, map ).gameObject;
			foreach ( var pair in map )
			{
				if ( pair.Key is Component component && !( component is Transform ) )
					CopyFields( component, pair.Value, component.GetType(), typeof( Component ), map );
			}
			copy.name = source.name + "(Clone)";
			if ( source.activeSelf )
				copy.SetActive( true );
			return (T)map[ original ];
		}

		private static Transform CopyTree( Transform source, Transform parent, Dictionary<Object, Object> map )
		{
			var go = new GameObject( source.gameObject.name ) { tag = source.gameObject.tag, layer = source.gameObject.layer };
			go._activeSelf = parent != null && source.gameObject.activeSelf;
			var t = go.transform;
			t.localPosition = source.localPosition;
			t.localRotation = source.localRotation;
			t.localScale = source.localScale;
			if ( parent != null )
				t.SetParent( parent, false );
			map[ source.gameObject ] = go;
			map[ source ] = t;
			foreach ( var component in source.gameObject._components )
			{
				if ( !( component is Transform ) )
					map[ component ] = go.AddComponent( component.GetType() );
			}
			foreach ( var child in source._children )
				CopyTree( child, t, map );
			return t;
		}

		// Copies what Unity serializes: public or [SerializeField] fields (all of the engine's own),
		// remapping references into the copied hierarchy.
		private static void CopyFields( object source, object target, Type type, Type stop, Dictionary<Object, Object> map )
		{
			for ( ; type != null && type != stop; type = type.BaseType )
			{
				foreach ( var field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
				{
					if ( ( field.Attributes & FieldAttributes.NotSerialized ) != 0 || field.IsInitOnly || typeof( Delegate ).IsAssignableFrom( field.FieldType ) )
						continue;
					if ( field.IsPublic || field.IsDefined( typeof( SerializeField ) ) || type.Assembly == typeof( Object ).Assembly )
						field.SetValue( target, CopyValue( field.GetValue( source ), map ) );
				}
			}
		}

		private static object CopyValue( object value, Dictionary<Object, Object> map )
		{
			if ( value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum )
				return value;
			var obj = value as Object;
			if ( (object)obj != null )
				return map.TryGetValue( obj, out var copy ) ? copy : obj;
			if ( value is Array array )
			{
				var result = Array.CreateInstance( array.GetType().GetElementType(), array.Length );
				for ( int i = 0; i < array.Length; i++ )
					result.SetValue( CopyValue( array.GetValue( i ), map ), i );
				return result;
			}
			if ( value is IList list && value.GetType().IsGenericType )
			{
				var result = (IList)Activator.CreateInstance( value.GetType() );
				foreach ( var item in list )
					result.Add( CopyValue( item, map ) );
				return result;
			}
			var valueType = value.GetType();
			if ( ( valueType.Attributes & TypeAttributes.Serializable ) == 0 || ( valueType.IsValueType && valueType.Assembly == typeof( Object ).Assembly ) )
				return value;
			var clone = valueType.IsValueType ? value : RuntimeHelpers.GetUninitializedObject( valueType );
			CopyFields( value, clone, valueType, typeof( object ), map );
			return clone;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal bool _activeSelf = true;

		public string tag = "Untagged";
		public int layer;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this( "New Game Object" ) { }

		public GameObject( string name )
		{
			this.name = name;
			World.Objects.Add( this );
			transform = new Transform();
			World.Attach( this, transform );
		}

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && ( transform._parent == null || transform._parent.gameObject.activeInHierarchy ); }
		}

		public void SetActive( bool value )
		{
			if ( _activeSelf == value )
				return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			World.ActiveChanged( this, before );
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent( typeof( T ) );
		}

		public Component AddComponent( Type type )
		{
			var component = (Component)Activator.CreateInstance( type, true );
			World.Attach( this, component );
			if ( activeInHierarchy )
				World.Activate( component );
			return component;
		}

		public T GetComponent<T>()
		{
			foreach ( var component in _components )
			{
				if ( component is T found )
					return found;
			}
			return default( T );
		}

		public T[] GetComponentsInChildren<T>( bool includeInactive = false )
		{
			var list = new List<T>();
			Collect( transform, list, includeInactive );
			return list.ToArray();
		}

		private static void Collect<T>( Transform t, List<T> list, bool includeInactive )
		{
			if ( !includeInactive && !t.gameObject.activeInHierarchy )
				return;
			foreach ( var component in t.gameObject._components )
			{
				if ( component is T found )
					list.Add( found );
			}
			foreach ( var child in t._children )
				Collect( child, list, includeInactive );
		}

		public bool CompareTag( string tag ) { return this.tag == tag; }

		/// <summary>
		/// The whole name is compared here, so a name containing '/' only matches an object with
		/// that exact name; Unity reads such a name as a path through the hierarchy.
		/// </summary>
		public static GameObject Find( string name )
		{
			foreach ( var go in World.Objects )
			{
				if ( go.name == name && go.activeInHierarchy )
					return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that no object carries gives null here; Unity throws when the tag is not defined
		/// in its tag list.
		/// </summary>
		public static GameObject FindWithTag( string tag )
		{
			foreach ( var go in World.Objects )
			{
				if ( go.tag == tag && go.activeInHierarchy )
					return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		[NonSerialized] internal int _id;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>( bool includeInactive = false ) { return _gameObject.GetComponentsInChildren<T>( includeInactive ); }
		public bool CompareTag( string tag ) { return _gameObject.CompareTag( tag ); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		[NonSerialized] internal bool _awoken;
		[NonSerialized] internal bool _started;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if ( _enabled == value )
					return;
				_enabled = value;
				if ( _awoken && gameObject.activeInHierarchy )
				{
					if ( value )
						World.Enable( this );
					else
						World.Disable( this );
				}
			}
		}

		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine( IEnumerator routine ) { return World.StartCoroutine( this, routine ); }
		public void StopCoroutine( Coroutine routine ) { World.StopCoroutine( routine ); }
		public void Invoke( string methodName, float time ) { World.Invokes.Add( new World.Invocation { Target = this, Method = methodName, Due = Time.time + time } ); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal int _resumeFrame;
		internal float _resumeTime;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds( float seconds ) { _seconds = seconds; }
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform() { }

		public Transform parent { get { return _parent; } set { SetParent( value ); } }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint( localPosition ); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint( value ); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse( _parent.rotation ) * value; }
		}

		/// <summary>
		/// This stub can only set eulerAngles; Unity's property can also be read.
		/// </summary>
		public Vector3 eulerAngles { set { rotation = Quaternion.Euler( value.x, value.y, value.z ); } }

		public Vector3 TransformPoint( Vector3 point )
		{
			var local = localPosition + localRotation * Vector3.Scale( localScale, point );
			return _parent == null ? local : _parent.TransformPoint( local );
		}

		public Vector3 InverseTransformPoint( Vector3 point )
		{
			var p = Quaternion.Inverse( localRotation ) * ( ( _parent == null ? point : _parent.InverseTransformPoint( point ) ) - localPosition );
			return new Vector3( p.x / localScale.x, p.y / localScale.y, p.z / localScale.z );
		}

		public bool IsChildOf( Transform parent )
		{
			for ( var t = this; t != null; t = t._parent )
			{
				if ( t == parent )
					return true;
			}
			return false;
		}

		public void SetParent( Transform parent ) { SetParent( parent, true ); }

		/// <summary>
		/// With worldPositionStays, this stub keeps only world position and rotation, leaving
		/// localScale as it was; Unity also changes localScale so that the world scale stays the
		/// same.
		/// </summary>
		public void SetParent( Transform parent, bool worldPositionStays )
		{
			var worldPosition = position;
			var worldRotation = rotation;
			bool before = gameObject.activeInHierarchy;
			if ( _parent != null )
				_parent._children.Remove( this );
			_parent = parent;
			if ( parent != null )
				parent._children.Add( this );
			if ( worldPositionStays )
			{
				position = worldPosition;
				rotation = worldRotation;
			}
			World.ActiveChanged( gameObject, before );
		}
	}
}
