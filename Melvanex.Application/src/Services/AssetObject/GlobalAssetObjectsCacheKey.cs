/*
 * Builds the cache key for the list of asset objects across all assets, varying by the
 * onlyAvailable flag, with broker and role ids passed to the base class.
 */
using System;
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.AssetObject
{
    public class GlobalAssetObjectsCacheKey : CacheKeyBase
    {
        private readonly bool _onlyAvailable;
        protected override string Prefix => $"assetobjects_available_{_onlyAvailable}";

        public GlobalAssetObjectsCacheKey(Nullable<int> userBrokerId, Nullable<int> userRoleId,bool onlyAvailable=false)
            : base(userBrokerId, userRoleId)
        {
            _onlyAvailable = onlyAvailable;
        }
    }
}
