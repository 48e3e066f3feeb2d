/*
 * Parameterless key for the fixed "dealdeadoutcomes" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class DealDeadOutcomesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "dealdeadoutcomes"; }
        }
    }
}
