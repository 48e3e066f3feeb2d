/*
 * Builds cache keys for one asset object by id, in a full and a plain form whose prefixes differ,
 * so both can be cached apart; the user broker and role ids go to the base constructor.
 */
using System;
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.AssetObject
{
    public class AssetObjectFullCacheKey : CacheKeyBase
    {
        private readonly int _id;
        /// <summary>
        /// With id 42 this gives "fullassetobject_42".
        /// </summary>
        protected override string Prefix => $"fullassetobject_{_id}";

        public AssetObjectFullCacheKey(int id, Int32? userBrokerId, Int32? userRoleId) : base(userBrokerId, userRoleId)
        {
            _id = id;
        }
    }

    public class AssetObjectCacheKey : CacheKeyBase
    {
        private readonly int _id;
        /// <summary>
        /// With id 42 this gives "assetobject_42", which is distinct from the full key's prefix for
        /// the same id.
        /// </summary>
        protected override string Prefix => $"assetobject_{_id}";

        public AssetObjectCacheKey(int id, Int32? userBrokerId, Int32? userRoleId) : base(userBrokerId, userRoleId)
        {
            _id = id;
        }
    }
}
