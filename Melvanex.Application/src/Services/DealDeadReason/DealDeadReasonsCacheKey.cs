/*
 * Builds the cache key for the dead-reason list. The locale goes into the prefix, so locale 3
 * gives dealdeadstageReasons_locale_3, and the broker and role ids are handed to CacheKeyBase.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.DealDeadReason
{
    public class DealDeadReasonsCacheKey : CacheKeyBase
    {
        private readonly int _userLocaleId;
        public DealDeadReasonsCacheKey(int userLocaleId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _userLocaleId = userLocaleId;
        }
        protected override string Prefix => $"dealdeadstageReasons_locale_{_userLocaleId}";
    }
}
