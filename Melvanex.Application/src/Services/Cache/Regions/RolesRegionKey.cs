/*
 * Parameterless key for the fixed "roles" cache region name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class RolesRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "roles"; }
        }
    }
}
