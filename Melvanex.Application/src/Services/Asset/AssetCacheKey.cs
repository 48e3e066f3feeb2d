/*
 * Builds the per-asset cache key: prefix "asset_" plus the id, then CacheKeyBase appends the
 * user's broker, role and UTC day.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Asset
{
    public class AssetCacheKey : CacheKeyBase
    {
        private readonly int _id;

        public AssetCacheKey(int id, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _id = id;
        }

        protected override string Prefix
        {
            get { return $"asset_{_id}"; }
        }
    }
}
