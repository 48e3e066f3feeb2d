/*
 * Fixed "spaces" region, which CacheService clears whenever an asset changes.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class SpacesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "spaces"; }
        }
    }
}
