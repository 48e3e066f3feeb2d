/*
 * Parameterless key for the fixed "dealtypes" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class DealTypesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "dealtypes"; }
        }
    }
}
