/*
 * Fixed "landlords" region, cleared by CacheService when a landlord is created.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class LandlordsRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "landlords"; }
        }
    }
}
