/*
 * Cache class that identifies itself to IAppCache callers as the FileBased store kind.
 */
namespace ElteRio.Caching
{
    public class CAppFileBasedCache : IAppCache
    {
        public enCacheStore CacheStore
        {
            get
            {
                return enCacheStore.FileBased;
            }
        }
	}
}
