/*
 * Parameterless key for the fixed "industries" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class IndustriesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "industries"; }
        }
    }
}
