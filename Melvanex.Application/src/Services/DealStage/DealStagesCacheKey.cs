/*
 * Builds the cache key for the full stage list in one locale. The prefix is dealstages_locale_
 * followed by the locale id, and the broker and role are passed on to CacheKeyBase.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.DealStage
{
    public class DealStagesCacheKey : CacheKeyBase
    {
        private readonly int _userLocaleId;
        public DealStagesCacheKey(int userLocaleId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _userLocaleId = userLocaleId;
        }
        protected override string Prefix => $"dealstages_locale_{_userLocaleId}";
    }
}
