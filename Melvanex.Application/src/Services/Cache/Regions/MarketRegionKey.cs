/*
 * Despite the singular class name, yields the shared "markets" region, which market events clear.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class MarketRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "markets"; }
        }
    }
}
