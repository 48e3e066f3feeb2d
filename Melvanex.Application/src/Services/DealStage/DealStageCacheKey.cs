/*
 * Builds the cache key for one stage in one locale. Stage 5 in locale 2 gives the prefix
 * dealstages_5_locale_2, which cannot equal a list prefix such as dealstages_locale_2, and the
 * broker and role go to CacheKeyBase.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.DealStage
{
    public class DealStageCacheKey : CacheKeyBase
    {
        private readonly int _dealStageId;
        private readonly int _userLocaleId;

        public DealStageCacheKey(int dealStageId, int userLocaleId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _dealStageId = dealStageId;
            _userLocaleId = userLocaleId;
        }
        protected override string Prefix => $"dealstages_{_dealStageId}_locale_{_userLocaleId}";
    }
}
