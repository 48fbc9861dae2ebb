/*
 * Cache class that reports Radis as its store kind through IAppCache.
 */
namespace ElteRio.Caching
{
    public class CAppRadisCache : IAppCache
    {
        public enCacheStore CacheStore
        {
            get
            {
                return enCacheStore.Radis;
            }
        }
    }
}
