/*
 * Builds the cache key for the dead-stage outcome list. The locale goes into the prefix and broker
 * and role go to the base, so the key follows the locale filter of the inner service.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.DealDeadOutcome
{
    public class DealDeadOutcomesCacheKey : CacheKeyBase
    {
        private readonly int _userLocaleId;
        protected override string Prefix => $"dealdeadstageoutcomes_locale_{_userLocaleId}";

        public DealDeadOutcomesCacheKey(int userLocaleId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _userLocaleId = userLocaleId;
        }
    }
}
