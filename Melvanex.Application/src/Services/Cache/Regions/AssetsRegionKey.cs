/*
 * Fixed "assets" region, cleared whenever asset, client or contract data changes.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class AssetsRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "assets"; }
        }
    }
}
