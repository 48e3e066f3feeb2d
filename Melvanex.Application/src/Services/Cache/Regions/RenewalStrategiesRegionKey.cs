/*
 * Parameterless key for the fixed "renewalstrategies" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class RenewalStrategiesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "renewalstrategies"; }
        }
    }
}
