/*
 * Returns a pooled audio source to the pool once it stops playing, then recycles itself. OnSpawn
 * stores the pool, Initialize must follow to hand over the source, and OnRecycle clears both
 * references.
 */
using UnityEngine;
using PelviVio.Pooling;

namespace Game
{
    public class RecycleOnComplete : PoolBehaviour 
    {
        private AudioSource _source;
        private PoolManager _pool;

        private void Update ()
        {
            // If Initialize is not called after spawning, _source is null and both are recycled on
            // the next Update.
            if (_source == null || !_source.isPlaying)
            {
                _pool.Recycle<AudioSource>(_source);
                _pool.Recycle<RecycleOnComplete>(this);
            }
        }

        public void Initialize (AudioSource source)
        {
            _source = source;
        }

        protected override void OnSpawn (PoolManager pool)
        {
            base.OnSpawn (pool);

            _pool = pool;
        }

        protected override void OnRecycle (PoolManager pool)
        {
            base.OnRecycle (pool);

            _source = null;
            _pool = null;
        }
    }
}
