/*
 * PoolManager calls these on each implementing component when spawning or recycling.
 */
namespace PelviVio.Pooling
{
    public interface IPoolable
    {
        void OnSpawn(PoolManager pool);

        void OnRecycle(PoolManager pool);
    }
}
