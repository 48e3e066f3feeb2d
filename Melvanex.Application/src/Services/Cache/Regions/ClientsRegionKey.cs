/*
 * Fixed "clients" region, cleared when a client is created or changed.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class ClientsRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "clients"; }
        }
    }
}
