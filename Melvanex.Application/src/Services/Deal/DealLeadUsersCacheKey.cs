/*
 * Cache key for the deal-lead users list: a fixed prefix, with broker and role handed to the base.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Deal
{
    public class DealLeadUsersCacheKey : CacheKeyBase
    {
        public DealLeadUsersCacheKey(int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
        }

        protected override string Prefix => "deal_lead_users";
    }
}
