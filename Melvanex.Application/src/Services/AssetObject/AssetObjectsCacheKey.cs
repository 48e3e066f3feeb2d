/*
 * Builds the cache key for the list of objects on one asset. The key varies by asset id and by
 * whether hidden objects are included, and the broker and role ids go to the base class
 * constructor.
 */
using System;
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.AssetObject
{
    public class AssetObjectsCacheKey : CacheKeyBase
    {
        private readonly int _assetId;
        private readonly bool _includeHidden;

        protected override string Prefix
        {
            get
            {
                return $"assetobjects_asset_{_assetId}_hidden_{_includeHidden}";
            }
        }

        public AssetObjectsCacheKey(int assetId, bool includeHidden, Nullable<int> userBrokerId, Nullable<int> userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _assetId = assetId;
            _includeHidden = includeHidden;
        }
    }
}
