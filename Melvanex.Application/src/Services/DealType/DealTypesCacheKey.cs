/*
 * Builds the cache key for the deal type list. Locale 1 gives the prefix dealtypes_locale_1, and
 * the broker and role ids are handed on to CacheKeyBase.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.DealType
{
    public class DealTypesCacheKey : CacheKeyBase
    {
        private readonly int _userLocaleId;
        public DealTypesCacheKey(int userLocaleId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _userLocaleId = userLocaleId;
        }
        protected override string Prefix => $"dealtypes_locale_{_userLocaleId}";
    }
}
