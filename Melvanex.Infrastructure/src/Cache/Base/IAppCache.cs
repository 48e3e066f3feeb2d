namespace Melvanex.Infrastructure.Cache.Base
{
    /// <summary>
    /// A cache of values of one type, kept by key inside named regions.
    /// </summary>
    public interface IAppCache<T>
    {
        /// <summary>
        /// The cached value, or default when the key is missing.
        /// </summary>
        T Get(string key, string region);

        /// <summary>
        /// Stores the value unless the key is already there.
        /// </summary>
        void Add(string key, T value, string region);
    }
}
