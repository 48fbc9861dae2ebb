/*
 * Cache class that reports Database as its store kind through IAppCache.
 */
namespace ElteRio.Caching
{
    public class CAppDbCache : IAppCache
    {
        public enCacheStore CacheStore
        {
            get
            {
                return enCacheStore.Database;
            }
        }
    }
}
