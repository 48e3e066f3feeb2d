/*
 * Names one client's region, e.g. client 4 gives "client_4"; CacheService clears it on client
 * changes.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class ClientRegionKey : IRegionKey
    {
        private readonly int _clientId;

        public ClientRegionKey(int clientId)
        {
            _clientId = clientId;
        }

        public string RegionKey
        {
            get { return $"client_{_clientId}"; }
        } 
    }
}
