/*
 * Holds the cache key for one localized space type.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.SpaceType {

    /// <summary>
    /// Cache key for caching individual space types.
    /// </summary>
    public class SpaceTypeCacheKey : CacheKeyBase {
        
        /// <summary>
        /// For example, type 4 in locale 2 gives spacetypes_4_locale_2; the broker id and role are
        /// handed to CacheKeyBase rather than put in this prefix.
        /// </summary>
        protected override string Prefix {
            get {
                return $"spacetypes_{_spaceTypeId}_locale_{_userLocaleId}";
            }
        }

        private readonly int _spaceTypeId;
        private readonly int _userLocaleId;

        public SpaceTypeCacheKey(int spaceTypeId, int userLocaleId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId) {

            _spaceTypeId = spaceTypeId;
            _userLocaleId = userLocaleId;
        }
    }
}
