/*
 * Keeps a registry of scene behaviours, keyed by type, on one tagged GameObject that is found or
 * created on demand. Each object goes into one of 50 buckets chosen from its type's hash code.
 * Lookups hash the requested type the same way and then filter the bucket by type, and optionally
 * by tag, because unrelated types can share a bucket. Destroyed entries are swept out during
 * lookups. Removal moves the last entry into the gap, so bucket order does not follow registration
 * order.
 */
using System.Collections.Generic;
using PelviVio;
using PelviVio.Debug;
using PelviVio.Pooling;
using UnityEngine;

namespace Game
{
    public class Locator : MonoBehaviour
    {
        private const string _TAG = "GameController";
        private const int _MAP_SIZE = 50;
        private const int _DEFAULT_CONTAINER_SIZE = 4;

        /// <summary>
        /// The first Get sets this flag. Later calls assert it is still false before building a new
        /// locator, so a second locator created after the first was handed out trips the assert.
        /// </summary>
        private static bool _Initialized = false;

        private List<MonoBehaviour>[] _map;

        /// <summary>
        /// Looks up the tagged object and adds the GameObject or the component only when it is
        /// absent, so repeated calls return the same instance.
        /// </summary>
        public static Locator Get()
        {
            var controllerObj = GameObject.FindWithTag( _TAG );
            Locator controller = null;
            if ( controllerObj == null )
            {
                Assert.IsFalse( _Initialized );
                controllerObj = new GameObject( _TAG ) { tag = _TAG };
                controller = controllerObj.AddComponent<Locator>();
                controller._map = new List<MonoBehaviour>[ _MAP_SIZE ];
            }
            else
            {
                controller = controllerObj.GetComponent<Locator>();
                if ( controller == null )
                {
                    Assert.IsFalse( _Initialized );
                    controller = controllerObj.AddComponent<Locator>();
                    controller._map = new List<MonoBehaviour>[ _MAP_SIZE ];
                }
            }
            _Initialized = true;
            return controller;
        }

        public T Locate<T>() where T : MonoBehaviour
        {
            var h = typeof( T ).GetHashCode();
            // The double modulo maps negative hash codes into range: a hash of -7 gives -7 % 50 =
            // -7, then (-7 + 50) % 50 = 43.
            var i = ( h % _map.Length + _map.Length ) % _map.Length;
            var list = _map[ i ];
            if ( list == null || list.Count == 0 ) return null;
            for ( int j = 0; j < list.Count; j++ )
            {
                var obj = list[ j ];
                // Destroyed Unity objects compare equal to null. The last entry is moved into this
                // slot and j is stepped back, so the moved entry is checked too.
                if ( obj == null )
                {
                    list[ j ] = list[ list.Count - 1 ];
                    list.RemoveAt( list.Count - 1 );
                    j--;
                    continue;
                }
                // A bucket can hold other types whose hashes collide. An object is found only if
                // it was registered under a type that lands in T's bucket, so a subclass
                // registered by its own runtime type is not returned for a base-type query unless
                // the two hashes happen to share a bucket.
                if ( !( obj is T ) ) continue;
                return obj as T;
            }
            return null;
        }

        public T LocateWithTag<T>( string t ) where T : MonoBehaviour
        {
            var h = typeof( T ).GetHashCode();
            var i = ( h % _map.Length + _map.Length ) % _map.Length;
            var list = _map[ i ];
            if ( list == null || list.Count == 0 ) return null;
            for ( int j = 0; j < list.Count; j++ )
            {
                var obj = list[ j ];
                if ( obj == null )
                {
                    list[ j ] = list[ list.Count - 1 ];
                    list.RemoveAt( list.Count - 1 );
                    j--;
                    continue;
                }
                if ( !( obj is T )
                || !obj.CompareTag( t ) ) continue;
                return obj as T;
            }
            return null;
        }

        public void LocateAll<T>( List<T> outList ) where T : MonoBehaviour
        {
            var h = typeof( T ).GetHashCode();
            var i = ( h % _map.Length + _map.Length ) % _map.Length;
            var list = _map[ i ];
            if ( list == null || list.Count == 0 ) return;
            for ( int j = 0; j < list.Count; j++ )
            {
                var obj = list[ j ];
                if ( obj == null )
                {
                    list[ j ] = list[ list.Count - 1 ];
                    list.RemoveAt( list.Count - 1 );
                    j--;
                    continue;
                }
                if ( !( obj is T ) ) continue;
                // Matches are appended to outList without clearing it first.
                outList.Add( obj as T );
            }
        }

        public void LocateAllWithTag<T>( List<T> outList, string t ) where T : MonoBehaviour
        {
            var h = typeof( T ).GetHashCode();
            var i = ( h % _map.Length + _map.Length ) % _map.Length;
            var list = _map[ i ];
            if ( list == null || list.Count == 0 ) return;
            for ( int j = 0; j < list.Count; j++ )
            {
                var obj = list[ j ];
                if ( obj == null )
                {
                    list[ j ] = list[ list.Count - 1 ];
                    list.RemoveAt( list.Count - 1 );
                    j--;
                    continue;
                }
                if ( !( obj is T )
                || !obj.CompareTag( t ) ) continue;
                outList.Add( obj as T );
            }
        }

        /// <summary>
        /// The entry is keyed by the compile-time T, so removing it needs a Deregister call whose
        /// key type is the same T.
        /// </summary>
        public void Register<T>( T obj ) where T : MonoBehaviour
        {
            var h = typeof( T ).GetHashCode();
            var i = ( h % _map.Length + _map.Length ) % _map.Length;
            var list = _map[ i ];
            if ( list == null )
            {
                list = new List<MonoBehaviour>( _DEFAULT_CONTAINER_SIZE );
                _map[ i ] = list;
            }
            // Duplicates are not checked, so registering the same object twice stores two entries.
            list.Add( obj );
        }

        /// <summary>
        /// The entry is keyed by the runtime type, so a component passed as a MonoBehaviour
        /// reference is still found by Locate of its concrete type.
        /// </summary>
        public void Register( MonoBehaviour obj )
        {
            var objType = obj.GetType();
            var h = objType.GetHashCode();
            var i = ( h % _map.Length + _map.Length ) % _map.Length;
            var list = _map[ i ];
            if ( list == null )
            {
                list = new List<MonoBehaviour>( _DEFAULT_CONTAINER_SIZE );
                _map[ i ] = list;
            }
            list.Add( obj );
        }

        public void Deregister<T>( T obj ) where T : MonoBehaviour
        {
            var h = typeof( T ).GetHashCode();
            var i = ( h % _map.Length + _map.Length ) % _map.Length;
            var list = _map[ i ];
            if ( list == null ) return;
            var index = list.IndexOf( obj );
            if ( index == -1 ) return;
            // Swapping with the last entry avoids shifting but reorders the bucket. Only the first
            // occurrence is removed.
            var end = list.Count - 1;
            list[ index ] = list[ end ];
            list.RemoveAt( end );
        }

        public void Deregister( MonoBehaviour obj )
        {
            var objType = obj.GetType();
            var h = objType.GetHashCode();
            var i = ( h % _map.Length + _map.Length ) % _map.Length;
            var list = _map[ i ];
            if ( list == null ) return;
            var index = list.IndexOf( obj );
            if ( index == -1 ) return;
            var end = list.Count - 1;
            list[ index ] = list[ end ];
            list.RemoveAt( end );
        }
    }
}
