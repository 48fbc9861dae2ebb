/*
 * Declares the cache contract and the store kinds an implementation can report.
 */
using System;

namespace ElteRio.Caching
{
    public interface IAppCache
    {
        enCacheStore CacheStore { get; }

    }

    public enum enCacheStore
    {
        /// <summary>
        /// Memory is zero, so a default or unset enCacheStore value reads as Memory.
        /// </summary>
        Memory = 0,
        Radis = 1,
        NCache = 2,
        Database = 3,
        FileBased = 4,
        Btrieve = 5,
        Custom = 6

    }
}
