/*
 * Fixed "brokers" region, cleared when a broker is created or changed.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class BrokersRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "brokers"; }
        }
    }
}
