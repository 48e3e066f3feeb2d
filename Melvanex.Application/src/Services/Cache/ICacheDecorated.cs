/*
 * Turns region and cache key objects into strings; the contravariant parameters let an
 * implementation written for IRegionKey and ICacheKey also serve narrower reference key types.
 */
namespace Melvanex.Application.Services.Cache
{
    public interface ICacheDecorated<in TRegionKey, in TCacheKey>
        where TRegionKey : IRegionKey
        where TCacheKey : ICacheKey
    {
        string CalculateRegionKey(TRegionKey regionKey);
        string CalculateCacheKey(TCacheKey cacheKey);
    }
}
