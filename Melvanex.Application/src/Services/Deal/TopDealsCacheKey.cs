/*
 * Cache key for top deals by stage. Stage values are dash-joined into the prefix, so stages 2 and
 * 5 give deals_top_stages_2-5.
 */
using System;
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Deal
{
    public class TopDealsCacheKey : CacheKeyBase
    {
        private readonly int[] _dealStages;

        public TopDealsCacheKey(int[] stages, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _dealStages = stages;
        }

        protected override string Prefix => $"deals_top_stages_{String.Join("-", _dealStages)}";
    }
}
