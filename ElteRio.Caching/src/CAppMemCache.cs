/*
 * Cache class whose CacheStore property reports Memory, the zero value of enCacheStore.
 */
using System;

namespace ElteRio.Caching
{
    public class CAppMemCache : IAppCache
    {
        public enCacheStore CacheStore
        {
            get
            {
                return enCacheStore.Memory;
            }
        }
	}
}
