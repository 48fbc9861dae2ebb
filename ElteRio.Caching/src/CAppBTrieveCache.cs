/*
 * Cache class whose only member reports the Btrieve store kind through IAppCache.
 */
namespace ElteRio.Caching
{
    public class CAppBTrieveCache : IAppCache
    {
        public enCacheStore CacheStore
        {
            get
            {
                return enCacheStore.Btrieve;
            }
        }
    }
}
