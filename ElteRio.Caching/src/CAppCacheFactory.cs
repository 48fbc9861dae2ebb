/*
 * Maps a cache-store enum value to a newly constructed IAppCache backend; each call builds a fresh
 * instance, and the factory keeps no state between calls.
 */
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
                    _cache = new CAppBTrieveCache();
                    break;
                case enCacheStore.Database:
                    _cache = new CAppDbCache();
                    break;
                case enCacheStore.FileBased:
                    _cache = new CAppFileBasedCache();
                    break;
                case enCacheStore.Radis:
                    _cache = new CAppRadisCache();
                    break;
                case enCacheStore.NCache:
                    _cache = new CAppNCache();
                    break;
                // Custom constructs nothing here, so it yields null just like an unmatched value.
                case enCacheStore.Custom:
                    break;
                case enCacheStore.Memory:
                    _cache = new CAppMemCache();
                    break;
            }

            // The result can be null (for Custom or an unmatched value), so callers need to check
            // it before use.
            return _cache;
        }
    }
}
