/*
 * Serves space type lookups from the application cache in front of SpaceTypeService. On a miss it
 * calls the inner service and stores the result; on a hit it returns the stored value without
 * calling the inner service. The list of types is keyed by the user's locale, broker id and role.
 * A single type is keyed by its id, the requested locale, the broker id and the role. Both kinds
 * of entry go into the one region from SpaceTypesRegionKey.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Application.Context;

namespace Melvanex.Application.Services.SpaceType {

    public class CachedSpaceTypeService : 
        ISpaceTypeService,
        ICacheDecorated<SpaceTypesRegionKey, SpaceTypesCacheKey>,
        ICacheDecorated<SpaceTypesRegionKey, SpaceTypeCacheKey> {

        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly IAppCacheProvider _cacheProvider;
        private readonly SpaceTypeService _spaceTypeService;
        private readonly IUserContext<Int32> _userContext;

        public CachedSpaceTypeService(IAppCacheProvider cacheProvider, 
            SpaceTypeService spaceTypeService,
            IUserContext<Int32> userContext) {
            _cacheProvider = cacheProvider;
            _spaceTypeService = spaceTypeService;
            _userContext = userContext;
        }

        public async Task<IEnumerable<SpaceTypeDTO>> GetLocalizedSpaceTypesAsync() {
            Logger.Debug("CachedSpaceTypeService: Requesting space types from cache");

            var cacheKey = BuildCacheKeyForAllSpaceTypes();
            var regionKey = BuildRegionKeyForAllSpaceTypes();

            // A null result is treated as a miss.
            var spaceTypesDto = _cacheProvider.Get<IEnumerable<SpaceTypeDTO>>(cacheKey, regionKey);
            if (spaceTypesDto == null) {
                // The inner service's ListTypes permission check only runs here, on a miss.
                spaceTypesDto = await _spaceTypeService.GetLocalizedSpaceTypesAsync();
                _cacheProvider.Add(cacheKey, spaceTypesDto, regionKey);
            }
            return spaceTypesDto;
        }

        public async Task<SpaceTypeDTO> GetLocalizedSpaceTypeAsync(int spaceTypeId, int localeId) {
            Logger.Debug($"CachedSpaceTypeService: Requesting localized name for space type {spaceTypeId} for locale id {localeId} from cache");

            // This key uses the localeId argument rather than the user's locale, so callers of one
            // broker and role asking for the same type and locale share one entry.
            var cacheKey = BuildCacheKeyForSpaceType(spaceTypeId, localeId);
            var regionKey = BuildRegionKeyForAllSpaceTypes();

            var spaceType = _cacheProvider.Get<SpaceTypeDTO>(cacheKey, regionKey);
            if (spaceType == null) {
                // If the inner service throws NotFoundException, Add is never reached, so a
                // missing type is not cached and is looked up again on the next call.
                spaceType = await _spaceTypeService.GetLocalizedSpaceTypeAsync(spaceTypeId, localeId);
                _cacheProvider.Add(cacheKey, spaceType, regionKey);
            }
            return spaceType;
        }

        /// <summary>
        /// These overloads return the key object's own string, and the Build helpers below route
        /// through them so every key takes the same path.
        /// </summary>
        public string CalculateRegionKey(SpaceTypesRegionKey regionKey) {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(SpaceTypesCacheKey cacheKey) {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(SpaceTypeCacheKey cacheKey) {
            return cacheKey.CacheKey;
        }

        private string BuildCacheKeyForAllSpaceTypes() {
            // The list is shared by the users of one locale, broker and role, so a hit was filled
            // by a caller with the same ListTypes right.
            return CalculateCacheKey(new SpaceTypesCacheKey(_userContext.LocaleId, _userContext.BrokerId, _userContext.Role));
        }

        /// <summary>
        /// For example, type 4 in locale 2 gives the prefix spacetypes_4_locale_2, which differs
        /// from the list prefix spacetypes_locale_2 in the same region.
        /// </summary>
        private string BuildCacheKeyForSpaceType(int spaceTypeId, int localeId) {
            return CalculateCacheKey(new SpaceTypeCacheKey(spaceTypeId, localeId, _userContext.BrokerId, _userContext.Role));
        }

        /// <summary>
        /// The list lookup and the single-type lookup both place their entries in this one region.
        /// </summary>
        private string BuildRegionKeyForAllSpaceTypes() {
            return CalculateRegionKey(new SpaceTypesRegionKey());
        }
    }
}
