/*
 * Parameterless key for the fixed "locales" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class LocalesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "locales"; }
        }
    }
}
