/*
 * Keys an asset's range data by asset id and user broker only; the role is passed as null, so
 * broker 2 and id 7 read "assetrange_7_broker_2_role__" followed by the date.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Asset
{
    public class AssetRangesCacheKey : CacheKeyBase
    {
        private readonly int _id;

        public AssetRangesCacheKey(int id, int? userBrokerId)
            : base(userBrokerId, null)
        {
            _id = id;
        }

        protected override string Prefix
        {
            get { return $"assetrange_{_id}"; }
        }
    }
}
