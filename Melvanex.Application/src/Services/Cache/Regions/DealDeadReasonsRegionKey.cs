/*
 * Parameterless key for the fixed "dealdeadreasons" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class DealDeadReasonsRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "dealdeadreasons"; }
        }
    }
}
