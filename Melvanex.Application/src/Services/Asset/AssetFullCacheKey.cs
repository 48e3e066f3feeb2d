/*
 * Same shape as the per-asset key but with prefix "fullasset_", so id 5 gives "fullasset_5" ahead
 * of the broker, role and UTC-day suffix from CacheKeyBase.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Asset
{
    public class AssetFullCacheKey : CacheKeyBase
    {
        private readonly int _id;

        public AssetFullCacheKey(int id, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _id = id;
        }

        protected override string Prefix
        {
            get { return $"fullasset_{_id}"; }
        }
    }
}
