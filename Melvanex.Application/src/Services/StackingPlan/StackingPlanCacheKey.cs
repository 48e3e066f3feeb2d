/*
 * Cache key for one stacking plan, passing broker and role ids to the base.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.StackingPlan
{
    public class StackingPlanCacheKey : CacheKeyBase
    {
        private readonly int _assetObjectId;
        private readonly int _assetId;

        public StackingPlanCacheKey(int assetObjectId, int assetId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _assetObjectId = assetObjectId;
            _assetId = assetId;
        }

        /// <summary>
        /// For example, asset 7 and object 12 give "stackingplan_asset_7_object_12".
        /// </summary>
        protected override string Prefix => $"stackingplan_asset_{_assetId}_object_{_assetObjectId}";
    }
}
