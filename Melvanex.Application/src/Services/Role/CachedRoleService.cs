/*
 * Puts a read-through cache in front of RoleService for both the role list and single roles. Each
 * getter builds a cache key and a region key and returns the cached value when Get gives non-null.
 * Otherwise it calls the wrapped service and adds the result under the same keys. The class
 * implements ICacheDecorated for two key pairs, one per getter, and the overloaded Calculate
 * methods turn each key object into its string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.RoleAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Role
{
    public class CachedRoleService : IRoleService, 
        ICacheDecorated<RoleRegionKey, RoleCacheKey>,
        ICacheDecorated<RolesRegionKey, RolesCacheKey>

    {
        private readonly IAppCacheProvider _cacheProvider;
        private readonly RoleService _roleService;
        private readonly IUserContext<int> _userContext;

        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public CachedRoleService(IAppCacheProvider cacheProvider, RoleService roleService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _roleService = roleService;
            _userContext = userContext;
        }

        public async Task<IEnumerable<RoleDTO>> GetLocalizedRolesAsync()
        {
            Logger.Debug("CachedRoleService: Requesting roles from cache");

            var cacheKey = BuildCacheKeyForAllRoles();
            var regionKey = BuildRegionKeyForAllRoles();

            var roles = _cacheProvider.Get<IEnumerable<RoleDTO>>(cacheKey, regionKey);
            if (roles == null)
            {
                roles = await _roleService.GetLocalizedRolesAsync();
                _cacheProvider.Add(cacheKey, roles, regionKey);
            }

            return roles;
        }

        public async Task<RoleDTO> GetLocalizedRoleAsync(int id)
        {
            Logger.Debug($"CachedRoleService: Requesting role {id} from cache");

            var cacheKey = BuildCacheKeyForRole(id);
            var regionKey = BuildRegionKeyForRole(id);

            var role = _cacheProvider.Get<RoleDTO>(cacheKey, regionKey);
            // A null from the cache counts as a miss, so the service is skipped only when a
            // non-null role is cached.
            if (role == null)
            {
                role = await _roleService.GetLocalizedRoleAsync(id);
                _cacheProvider.Add(cacheKey, role, regionKey);
            }

            return role;
        }

        public string CalculateRegionKey(RoleRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(RoleCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateRegionKey(RolesRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(RolesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        private string BuildCacheKeyForRole(int roleId)
        {
            // The single-role key combines the role id with the user's locale, broker and role, so
            // the same role id is cached separately for each user context. Its region key uses the
            // role id alone.
            return CalculateCacheKey(new RoleCacheKey(roleId, _userContext.LocaleId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForAllRoles()
        {
            // The list key has the same user parts without a role id, and its region key takes no
            // arguments.
            return CalculateCacheKey(new RolesCacheKey(_userContext.LocaleId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKeyForRole(int roleId)
        {
            return CalculateRegionKey(new RoleRegionKey(roleId));
        }

        private string BuildRegionKeyForAllRoles()
        {
            return CalculateRegionKey(new RolesRegionKey());
        }
    }
}
