/*
 * Parameterless key for the fixed "spaceavailabilitytypes" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class SpaceAvailabilityTypesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "spaceavailabilitytypes"; }
        }
    }
}
