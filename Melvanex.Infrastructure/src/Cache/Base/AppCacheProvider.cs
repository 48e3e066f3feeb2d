/*
 * Stores cached objects in two levels of concurrent dictionaries, with regions outside and keys
 * inside. A region appears on its first write through Region, and ClearRegion discards it with all
 * its entries at once.
 */
using System;
using System.Collections.Concurrent;

namespace Melvanex.Infrastructure.Cache.Base
{
    /// <summary>
    /// In-process cache. Entries stay until they are replaced or their region is cleared; a stored
    /// null counts as a miss.
    /// </summary>
    public class AppCacheProvider : IAppCacheProvider
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> _regions =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();

        public object Get(string key, string region)
        {
            object value;
            return _regions.TryGetValue(region, out var entries) && entries.TryGetValue(key, out value) ? value : null;
        }

        public T Get<T>(string key, string region) where T : class
        {
            // The "as T" conversion also turns a value of another type into null, so a wrong T
            // looks the same as a miss.
            return Get(key, region) as T;
        }

        public void Add(string key, object value, string region)
        {
            // TryAdd keeps an existing entry, so a second Add under the same key is ignored.
            Region(region).TryAdd(key, value);
        }

        public void AddOrUpdate<T>(string key, string region, T addValue, Func<T, T> updateValue)
        {
            // The stored object is cast to T before updateValue runs, so an entry of another type
            // throws InvalidCastException.
            Region(region).AddOrUpdate(key, addValue, (k, old) => updateValue((T)old));
        }

        public void ClearRegion(string region)
        {
            _regions.TryRemove(region, out _);
        }

        private ConcurrentDictionary<string, object> Region(string region)
        {
            return _regions.GetOrAdd(region, r => new ConcurrentDictionary<string, object>());
        }
    }
}
