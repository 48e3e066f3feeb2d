/*
 * Keys the asset list for one broker filter; a null brokerId leaves the segment empty, giving
 * "assets_broker_" before CacheKeyBase's user broker, role and date suffix.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Asset
{
    public class AssetsCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;

        public AssetsCacheKey(int? brokerId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _brokerId = brokerId;
        }

        protected override string Prefix
        {
            get { return $"assets_broker_{_brokerId}"; }
        }
    }
}
