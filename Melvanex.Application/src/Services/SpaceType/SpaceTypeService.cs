/*
 * Reads localized space types from the space type locale repository and maps them to DTOs with the
 * type adapter. The list method filters by the current user's locale. The single lookup takes its
 * locale as an argument, so a caller can ask for a locale other than the user's. Both methods run
 * the ListTypes permission check before querying.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Domain.Specifications;
using Melvanex.Application.Security;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Application.Context;

namespace Melvanex.Application.Services.SpaceType {
    public class SpaceTypeService : ISpaceTypeService {

        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly ISpaceTypeLocaleRepository _spaceTypeLocaleRepository;
        private readonly ITypeAdapter _typeAdapter;

        public SpaceTypeService(ISecurityService securityService, 
            IUserContext<int> userContext, 
            ISpaceTypeLocaleRepository spaceTypeLocaleRepository, 
            ITypeAdapter typeAdapter) {
            _securityService = securityService;
            _userContext = userContext;
            _spaceTypeLocaleRepository = spaceTypeLocaleRepository;
            _typeAdapter = typeAdapter;
        }

        public async Task<IEnumerable<SpaceTypeDTO>> GetLocalizedSpaceTypesAsync() {
            Logger.Debug($"SpaceTypeService: Getting all space types for current user locale async");
            
            _securityService.CanDo(Activities.SpaceAgg.ListTypes);
            // Results are filtered by the user context's LocaleId and ordered with
            // Sorted.ById(true); an empty result is still passed to the adapter.
            var spaceTypeLocales = await _spaceTypeLocaleRepository.FindAsync(SpaceTypeLocaleSpecifications.ByLocaleId(_userContext.LocaleId), SpaceTypeLocaleSpecifications.Sorted.ById(true));
            return _typeAdapter.Create<IEnumerable<SpaceTypeLocale>, IEnumerable<SpaceTypeDTO>>(spaceTypeLocales);
        }

        public async Task<SpaceTypeDTO> GetLocalizedSpaceTypeAsync(int spaceTypeId, int localeId) {
            Logger.Debug($"SpaceTypeService: Getting all localized name for space type {spaceTypeId} for locale Id {localeId}");

            _securityService.CanDo(Activities.SpaceAgg.ListTypes);
            var spaceTypeLocale = await _spaceTypeLocaleRepository.FindSingleAsync(SpaceTypeLocaleSpecifications.ByIdAndLocaleId(spaceTypeId, localeId), SpaceTypeLocaleSpecifications.Sorted.ById(true));
            // A missing id and locale pair becomes a NotFoundException rather than a null DTO,
            // which also keeps CachedSpaceTypeService from storing a null entry.
            if (spaceTypeLocale == null) {
                throw new NotFoundException($"Unable to find localized name for space type Id {spaceTypeId} locale Id {localeId}");
            }
            return _typeAdapter.Create<SpaceTypeLocale, SpaceTypeDTO>(spaceTypeLocale);
        }
    }
}
