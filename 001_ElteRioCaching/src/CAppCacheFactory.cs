using System;

namespace ElteRio.Caching
{
    public static class CAppCacheFactory
    {
        /// <summary>
        /// Picks the backend for the given store; undefined enum values match no case and leave the
        /// result unset.
        /// </summary>
        public static IAppCache CreateCache(enCacheStore _CacheStore)
        {
            IAppCache _cache = null;
            switch (_CacheStore)
            {
                case enCacheStore.Btrieve:
                    break;
                case enCacheStore.Database:
                    break;
                case enCacheStore.FileBased:
                    break;
                case enCacheStore.Radis:
                    break;
                case enCacheStore.NCache:
                    break;
                case enCacheStore.Custom:
                    break;
                case enCacheStore.Memory:
                    break;
            }

            return _cache;
        }
    }
}
