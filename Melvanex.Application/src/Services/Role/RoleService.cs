/*
 * Returns role names localized to the current user's locale after checking the role-listing
 * permission, mapping each RoleLocale entity to a RoleDTO. The file also defines cache key types
 * for one localized role and for the localized role list. Like the landlord keys, they pair their
 * ids with the caller's broker and role.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.DTO.RoleAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.RoleAgg;
using Melvanex.Domain.Aggregates.RoleAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Role
{
    public class RoleService : IRoleService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IRoleLocaleRepository _roleLocaleRepository;
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;

        public RoleService(IRoleLocaleRepository roleLocaleRepository, ISecurityService securityService, IUserContext<int> userContext, ITypeAdapter typeAdapter)
        {
            _roleLocaleRepository = roleLocaleRepository;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
        }

        public async Task<IEnumerable<RoleDTO>> GetLocalizedRolesAsync()
        {
            Logger.Debug("RoleService: Getting all roles async");
            _securityService.CanDo(RoleAgg.ListRoles);
            var roles = await _roleLocaleRepository.FindAsync(RoleLocaleSpecifications.ByLocaleId(_userContext.LocaleId));
            // Select is deferred, so each entity is mapped only when the caller enumerates the
            // result, and mapped again on every enumeration.
            return roles.Select(elem => _typeAdapter.Create<RoleLocale, RoleDTO>(elem));
        }

        public async Task<RoleDTO> GetLocalizedRoleAsync(int id)
        {
            Logger.Debug($"RoleService: Getting role Id {id} async");
            _securityService.CanDo(RoleAgg.ListRoles);
            // The lookup pairs the role id with the caller's locale, so a role with no entry in
            // that locale ends in NotFoundException.
            var role = await _roleLocaleRepository.FindSingleAsync(
                RoleLocaleSpecifications.ByRoleIdAndLocaleId(id, _userContext.LocaleId),
                RoleLocaleSpecifications.Sorted.ByValue(true));
            if (role == null)
                throw new NotFoundException($"Unable to find role Id {id} locale Id {_userContext.LocaleId}");

            return _typeAdapter.Create<RoleLocale, RoleDTO>(role);
        }
    }

    public class RoleCacheKey : CacheKeyBase
    {
        private readonly int _id;
        private readonly int _localeId;

        /// <summary>
        /// Role 3 in locale 2 gives the prefix "roles_3_locale_2".
        /// </summary>
        protected override string Prefix => $"roles_{_id}_locale_{_localeId}";

        public RoleCacheKey(int id, int localeId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _id = id;
            _localeId = localeId;
        }
    }

    public class RolesCacheKey : CacheKeyBase
    {
        private readonly int _localeId;

        /// <summary>
        /// Locale 2 gives "roles_locale_2". The list key has no role id, so it cannot match a
        /// single-role prefix.
        /// </summary>
        protected override string Prefix => $"roles_locale_{_localeId}";

        public RolesCacheKey(int localeId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _localeId = localeId;
        }
    }
}
