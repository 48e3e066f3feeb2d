/*
 * Cache key for empty-filter deal searches, embedding broker, asset, dead flag and stages in the
 * prefix. Broker 7, asset 12, not dead, with stages 1 and 3 gives
 * deals_broker_7_asset_12_dead_False_stages_1-3.
 */
using System;
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Deal
{
    public class DealsCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;
        private readonly int? _assetId;
        private readonly int[] _stages;
        private readonly bool _isDead;

        public DealsCacheKey(int? assetId, int[] stages, bool isDead, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _brokerId = userBrokerId;
            _assetId = assetId;
            _isDead = isDead;
            _stages = stages;
        }

        /// <summary>
        /// A null asset or broker is interpolated as empty text, leaving asset_ followed directly
        /// by _dead; stages must be non-null for String.Join.
        /// </summary>
        protected override string Prefix =>
            $"deals_broker_{_brokerId}_asset_{_assetId}_dead_{_isDead}_stages_{String.Join("-", _stages)}";
    }
}
