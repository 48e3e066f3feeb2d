/*
 * Names one broker's region as "broker_{id}"; a null id yields just "broker_", which every null
 * caller shares.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class BrokerRegionKey : IRegionKey
    {
        public int? BrokerId { get; }

        public BrokerRegionKey(int? brokerId)
        {
            BrokerId = brokerId;
        }

        public string RegionKey
        {
            get { return $"broker_{BrokerId}"; }
        }
    }
}
