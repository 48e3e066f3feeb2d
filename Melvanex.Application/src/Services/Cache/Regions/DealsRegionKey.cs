/*
 * Fixed "deals" region, cleared by every deal event and by asset changes.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class DealsRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "deals"; }
        }
    }
}
