/*
 * Fixed "contracts" region, cleared by CacheService when a contract changes.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class ContractsRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "contracts"; }
        }
    }
}
