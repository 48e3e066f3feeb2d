/*
 * Cache key for one deal's history. The prefix embeds the deal id, for example
 * deal_history_dealId_42, while broker and role go to CacheKeyBase.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Deal
{
    public class DealHistoryCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;
        private readonly int? _assetId;
        private readonly int _id;

        public DealHistoryCacheKey(int id, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _id = id;
        }

        protected override string Prefix => $"deal_history_dealId_{_id}";
    }
}
