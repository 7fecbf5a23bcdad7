/*
 * A pooled gore object. On spawn it attaches stream and squirt effects, and ReleaseTheGore flings
 * its rigidbody pieces apart. A delayed coroutine then drops blood pools under the main piece and
 * under this object. Recycling returns those pools and re-parents the detached body, so the next
 * spawn starts from the same hierarchy.
 */
using PelviVio.Extensions;
using PelviVio.Pooling;
using UnityEngine;
using System.Collections;

namespace Game
{
	public class GoreBehaviour : PoolBehaviour
	{
		[SerializeField]
		private GameObject m_SquirtPrefab;
		[SerializeField]
		private GameObject m_StreamPrefab;
		[SerializeField]
		private GameObject m_GoreBitPrefab;
		[SerializeField]
		private LayerMask m_LayerMask;
		[SerializeField]
		private Rigidbody m_RigidBody;
		[SerializeField]
		private GameObject m_BloodPoolPrefab;

		private PoolManager _pool;
		private GameObject _bloodPool;
		private GameObject _chunkBloodPool;

		public void ReleaseTheGore( Vector3 direction )
		{
			// Rigidbodies are gathered before m_RigidBody is detached, so it is still pushed with
			// the rest.
			var parts = GetComponentsInChildren<Rigidbody>();
			m_RigidBody.transform.SetParent( null );
			for ( int i = 0; i < parts.Length; i++ )
			{
				var part = parts[ i ];
				// The z component is rerolled for each part within -0.35..0.35 to scatter pieces
				// sideways. VelocityChange ignores mass, so each piece gains the direction times 5
				// to 8 as speed.
				direction.z = Random.Range( -0.35f, 0.35f );
				part.AddForce( direction * Random.Range( 5f, 8f ), ForceMode.VelocityChange );
			}
			StartCoroutine( SpawnPool() );
		}

		private IEnumerator SpawnPool()
		{
			yield return new WaitForSeconds( 2.5f );
			RaycastHit hitInfo;
			// Casting 3 units down from 1 unit above finds ground up to 2 units below. No pool is
			// spawned when nothing on m_LayerMask is hit.
			if (Physics.Raycast( m_RigidBody.transform.position + Vector3.up, Vector3.down, out hitInfo, 3f, m_LayerMask  ))
			{
				_chunkBloodPool = _pool.Spawn( m_BloodPoolPrefab );
				_chunkBloodPool.transform.position = hitInfo.point;
				_chunkBloodPool.transform.eulerAngles = new Vector3( 0f, Random.Range( 0f, 360f ), 0f );
			}
			if (Physics.Raycast( transform.position + Vector3.up, Vector3.down, out hitInfo, 3f, m_LayerMask ))
			{
				_bloodPool = _pool.Spawn( m_BloodPoolPrefab );
				_bloodPool.transform.position = hitInfo.point;
				_bloodPool.transform.eulerAngles = new Vector3( 0f, Random.Range( 0f, 360f ), 0f );
			}
		}

		protected override void OnSpawn( PoolManager pool )
		{
			base.OnSpawn( pool );
			// Kept for SpawnPool and OnRecycle, which both need this pool.
			_pool = pool;
			var stream = _pool.Spawn( m_StreamPrefab );
			var squirt = _pool.Spawn( m_SquirtPrefab );
			stream.transform.SetParentAndResetLocal( transform );
			squirt.transform.SetParentAndResetLocal( m_RigidBody.transform );
		}

		protected override void OnRecycle( PoolManager pool )
		{
			base.OnRecycle( pool );
			if ( _bloodPool != null )
			{
				_pool.Recycle( _bloodPool );
				_bloodPool = null;
			}
			if ( _chunkBloodPool != null )
			{
				_pool.Recycle( _chunkBloodPool );
				_chunkBloodPool = null;
			}
			_pool = null;
			m_RigidBody.transform.SetParentAndResetLocal( transform );
		}
	}
}
