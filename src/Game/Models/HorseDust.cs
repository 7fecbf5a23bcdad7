/*
 * Spawns pooled dust particles and hoof sounds at the four hooves when the hoof methods are
 * called. Each dust object and its sound are stored with an expiry time, and Update recycles both
 * once m_DustTime has passed. Neigh plays a random neigh sound by chance, through a coroutine that
 * recycles the source when playback stops.
 */
using PelviVio;
using PelviVio.Extensions;
using PelviVio.Pooling;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game
{
	public class HorseDust : MonoBehaviour
	{
		private struct DustObject
		{
			public GameObject O;
			public float T;
			public AudioSource S;
		}
		[SerializeField]
		private Transform m_BackLeftHoof;
		[SerializeField]
		private Transform m_BackRightHoof;
		[SerializeField]
		private Transform m_FrontLeftHoof;
		[SerializeField]
		private Transform m_FrontRightHoof;
		[SerializeField]
		private float m_DustTime = 5f;
		[SerializeField]
		private GameObject m_DustParticle;
		[SerializeField]
		private AudioSource[] m_HoofSources;
		[SerializeField]
		private AudioSource[] m_HorseNeighSources;
		[SerializeField]
		private float m_MinVolume = 0.1f;
		[SerializeField]
		private float m_MaxVolume = 0.75f;
		[SerializeField]
		private float m_HorseNeighChance = 0.25f;

		public float HoofVolume { get; set; }

		private List<DustObject> _dustObjects;
		PoolManager _pool;

		/// <summary>
		/// The list is created here, so hoof calls before Start would find it null.
		/// </summary>
		void Start()
		{
			_pool = Locator.Get().Locate<PoolManager>();
			_dustObjects = new List<DustObject>( 50 );
			HoofVolume = 0.2f;
		}

		void Update()
		{
			// Iterates backward so removing the current entry leaves the entries still to visit in
			// place.
			for ( int i = _dustObjects.Count - 1; i >= 0; i-- )
			{
				if ( _dustObjects[ i ].T <= Time.time )
				{
					_pool.Recycle( _dustObjects[ i ].O );
					_pool.Recycle<AudioSource>( _dustObjects[ i ].S );
					_dustObjects.RemoveAtUnsorted( i );
				}
			}
		}

		public void FrontLeftHoof()
		{
			CreateAtTransform( m_FrontLeftHoof );
		}

		public void FrontRightHoof()
		{
			CreateAtTransform( m_FrontRightHoof );
		}

		public void BackLeftHoof()
		{
			CreateAtTransform( m_BackLeftHoof );
		}

		public void BackRightHoof()
		{
			CreateAtTransform( m_BackRightHoof );
		}

		public void Neigh()
		{
			// With the default chance of 0.25, about one call in four neighs.
			if ( Random.value < m_HorseNeighChance )
			{
				StartCoroutine( PlayAndCleanup( m_HorseNeighSources.Random() ) );
			}
		}

		/// <summary>
		/// Parenting and resetting puts the dust at the hoof's pose. Detaching then leaves it there
		/// in world space as the horse moves on. The volume uses a clamped lerp: the default
		/// HoofVolume of 0.2 gives 0.1 + 0.2 × 0.65 = 0.23.
		/// </summary>
		void CreateAtTransform( Transform t )
		{
			var dust = _pool.Spawn( m_DustParticle );
			dust.transform.SetParentAndResetLocal( t );
			dust.transform.SetParent( null );
			var source = _pool.Spawn<AudioSource>( m_HoofSources.Random() );
			source.volume = Mathf.Lerp( m_MinVolume, m_MaxVolume, HoofVolume );
			_dustObjects.Add( new DustObject { O = dust, T = Time.time + m_DustTime, S = source } );
		}

		IEnumerator PlayAndCleanup( AudioSource prefab )
		{
			var s = _pool.Spawn<AudioSource>( prefab );
			// If the source is not playing at the first check, it is recycled in the same frame.
			while ( s.isPlaying )
				yield return null;
			_pool.Recycle( s );
		}
	}
}
