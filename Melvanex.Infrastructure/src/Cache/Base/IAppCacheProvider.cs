using System;

namespace Melvanex.Infrastructure.Cache.Base
{
    /// <summary>
    /// The application's cache: entries by key inside regions that can be cleared at once.
    /// </summary>
    public interface IAppCacheProvider : IAppCache<object>
    {
        /// <summary>
        /// The cached value as T, or null on a miss.
        /// </summary>
        T Get<T>(string key, string region) where T : class;

        /// <summary>
        /// Stores addValue when the key is missing, otherwise replaces the entry with updateValue(old).
        /// </summary>
        void AddOrUpdate<T>(string key, string region, T addValue, Func<T, T> updateValue);

        void ClearRegion(string region);
    }
}
