/*
 * Cache key for the recent-deals list: a fixed prefix, with only broker and role passed to the
 * base.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Deal
{
    public class RecentDealsCacheKey : CacheKeyBase
    {
        public RecentDealsCacheKey(int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
        }

        protected override string Prefix => "deals_recent";
    }
}
