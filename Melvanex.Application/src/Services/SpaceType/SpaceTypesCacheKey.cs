/*
 * Holds the cache key for the list of space types in one locale.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.SpaceType {
    /// <summary>
    /// Cache key for caching list of space types.
    /// </summary>
    public class SpaceTypesCacheKey : CacheKeyBase {

        protected override string Prefix {
            get {
                // For example, locale 2 gives spacetypes_locale_2; the broker id and role go to
                // CacheKeyBase.
                return $"spacetypes_locale_{_userLocaleId}";
            }
        }

        private readonly int _userLocaleId;

        public SpaceTypesCacheKey(int userLocaleId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId) {

            _userLocaleId = userLocaleId;
        }
    }
}
