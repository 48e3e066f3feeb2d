namespace Melvanex.Application.Services.Cache.Regions
{
    /// <summary>
    /// Per-client region, for example id 5 gives "client_5".
    /// </summary>
    public class ClientRegionKey : IRegionKey
    {
        private readonly int _cliendId;

        public ClientRegionKey(int cliendId)
        {
            _cliendId = cliendId;
        }

        public string RegionKey
        {
            get { return $"client_{_cliendId}"; }
        } 
    }
}
