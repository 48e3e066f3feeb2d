/*
 * Parameterless key for the fixed "spacetypes" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class SpaceTypesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "spacetypes"; }
        }
    }
}
