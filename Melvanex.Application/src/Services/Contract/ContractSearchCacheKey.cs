/*
 * Builds the cache key for a contract search, so results are cached separately for each broker,
 * asset and status combination, with the user broker and role also passed to the base key.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Contract
{
    public class ContractSearchCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;
        private readonly int? _assetId;
        private readonly int _status;

        /// <summary>
        /// Example: broker 3, asset 7 and status 2 give "contracts_broker_3_asset_7_status_2".
        /// </summary>
        protected override string Prefix => $"contracts_broker_{_brokerId}_asset_{_assetId}_status_{_status}";

        public ContractSearchCacheKey(int? assetId,int status, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            // The broker in the prefix is the user's own broker, the same value handed to the
            // base.
            _brokerId = userBrokerId;
            _assetId = assetId;
            _status = status;
        }
    }
}
