/*
 * Cache key for a single full deal. The prefix is deal_full_id followed directly by the id, so id
 * 42 gives deal_full_id42.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Deal
{
    public class FullDealCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;
        private readonly int? _assetId;
        private readonly int _id;

        public FullDealCacheKey(int id, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _id = id;
        }

        protected override string Prefix => $"deal_full_id{_id}";
    }
}
