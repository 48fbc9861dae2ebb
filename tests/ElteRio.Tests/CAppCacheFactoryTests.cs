/*
 * Checks CAppCacheFactory.CreateCache for every declared enCacheStore value. Custom must give
 * null, and every other value must give a cache that reports that store.
 */
namespace ElteRio.Tests
{
    using System;
    using ElteRio.Caching;
    using Xunit;

    public class CAppCacheFactoryTests
    {
        [Fact]
        public void EachStoreGetsItsBackendAndCustomOrUndefinedGetNull()
        {
            foreach (enCacheStore store in Enum.GetValues(typeof(enCacheStore)))
            {
                IAppCache cache = CAppCacheFactory.CreateCache(store);
                if (store == enCacheStore.Custom)
                {
                    Assert.Null(cache);
                }
                else
                {
                    Assert.Equal(store, cache.CacheStore);
                }
            }
            // A value outside the declared members must also give null rather than throw.
            Assert.Null(CAppCacheFactory.CreateCache((enCacheStore)99));
        }
    }
}
