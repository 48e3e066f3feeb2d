/*
 * Builds the cache key for the industry list, so locale 2 gives the prefix industries_locale_2.
 * The broker and role, which CachedIndustryService passes as null, go to CacheKeyBase.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Industry
{
    public class IndustriesCacheKey : CacheKeyBase
    {
        private readonly int _userLocaleId;
        public IndustriesCacheKey(int userLocaleId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _userLocaleId = userLocaleId;
        }
        protected override string Prefix => $"industries_locale_{_userLocaleId}";
    }
}
