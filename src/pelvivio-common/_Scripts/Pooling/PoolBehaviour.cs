/*
 * A MonoBehaviour base that maps Unity's Awake and OnDestroy to OnBirth and OnDeath, and the
 * pool's IPoolable calls to protected OnSpawn and OnRecycle. These are empty virtual hooks for
 * subclasses to override. A subclass that overrides Awake or OnDestroy must call the base method,
 * or OnBirth or OnDeath will not run.
 */
using UnityEngine;

namespace PelviVio.Pooling
{
    public class PoolBehaviour : MonoBehaviour, IPoolable
    {
        protected virtual void Awake()
        {
            OnBirth();
        }

        protected virtual void OnDestroy()
        {
            OnDeath();
        }

        protected virtual void OnBirth()
        {
        }

        protected virtual void OnDeath()
        {
        }

        protected virtual void OnSpawn(PoolManager pool)
        {
        }

        protected virtual void OnRecycle(PoolManager pool)
        {
        }

        void IPoolable.OnSpawn(PoolManager pool)
        {
            OnSpawn(pool);
        }

        void IPoolable.OnRecycle(PoolManager pool)
        {
            OnRecycle(pool);
        }
    }
}
