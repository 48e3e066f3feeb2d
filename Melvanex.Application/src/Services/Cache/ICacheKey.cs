/*
 * Exposes one string used as a cache key by ICacheDecorated implementations.
 */
namespace Melvanex.Application.Services.Cache
{
    public interface ICacheKey
    {
        string CacheKey { get; }
    }
}
