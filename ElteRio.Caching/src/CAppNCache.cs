/*
 * Cache class that reports NCache as its store kind through IAppCache.
 */
namespace ElteRio.Caching
{
    public class CAppNCache : IAppCache
    {
        public enCacheStore CacheStore
        {
            get
            {
                return enCacheStore.NCache;
            }
        }
    }
}
