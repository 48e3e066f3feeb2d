/*
 * Cache key for deal viewing stats that dash-joins market ids, cities and asset ids into the
 * prefix. Markets 1 and 2, city Paris and no assets give
 * deals_viewing_stats__markets_1-2_cities_Paris_assets_.
 */
using System;
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Deal
{
    public class DealsViewingStatsCacheKey : CacheKeyBase
    {
        private readonly int[] _marketIds;
        private readonly string[] _cities;
        private readonly int[] _assetIds;

        public DealsViewingStatsCacheKey(int[] marketIds, string[] cities, int[] assetIds, int? userBrokerId,
            int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _marketIds = marketIds;
            _cities = cities;
            _assetIds = assetIds;
        }

        /// <summary>
        /// All three arrays must be non-null when Prefix is read, since String.Join rejects null;
        /// element order is kept as given.
        /// </summary>
        protected override string Prefix =>
            $"deals_viewing_stats__markets_{String.Join("-", _marketIds)}_cities_{String.Join("-", _cities)}_assets_{String.Join("-", _assetIds)}";
    }
}
