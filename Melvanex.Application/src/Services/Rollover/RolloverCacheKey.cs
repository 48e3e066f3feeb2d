/*
 * Builds the rollover cache key prefix from the asset, market and city filters, and passes the
 * broker id and role on to CacheKeyBase.
 */
using System;
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Rollover {
    public class RolloverCacheKey : CacheKeyBase {

        protected override string Prefix {
            // Segments follow the order assets, markets, cities, not the constructor's order. For
            // example, assets [3,7], markets [1] and cities ["North"] give
            // rollover_assets_3,7_markets_1_cities_North. An empty array leaves its segment blank,
            // and a null array makes String.Join throw.
            get { return $"rollover_assets_{String.Join(",", _assetIds)}_markets_{String.Join(",", _marketIds)}_cities_{String.Join(",", _cities)}"; }
        }

        public RolloverCacheKey(int[] assetIds, string[] cities, int[] marketIds, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId) {
            _assetIds = assetIds;
            _marketIds = marketIds;
            _cities = cities;
        }

        private readonly int[] _assetIds;
        private readonly int[] _marketIds;
        private readonly string[] _cities;
    }
}
