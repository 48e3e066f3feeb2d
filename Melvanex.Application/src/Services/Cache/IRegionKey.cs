/*
 * Exposes one string used as a region key by ICacheDecorated implementations.
 */
namespace Melvanex.Application.Services.Cache
{
    public interface IRegionKey
    {
        string RegionKey { get; }
    }
}
