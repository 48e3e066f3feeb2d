/*
 * Parameterless key for the fixed "dealstages" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class DealStagesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "dealstages"; }
        }
    }
}
