/*
 * Loads the deal types for the current user's locale and maps them to DTOs. It makes the ListTypes
 * permission check, then asks IDealTypeLocaleRepository for the rows that match the user context's
 * locale, sorted by id. The type adapter converts the collection to DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.DealType
{
    public class DealTypeService : IDealTypeService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly IDealTypeLocaleRepository _dealTypeLocaleRepository;
        private readonly ITypeAdapter _typeAdapter;

        public DealTypeService(ISecurityService securityService, IUserContext<int> userContext,
            IDealTypeLocaleRepository dealTypeLocaleRepository,
            ITypeAdapter typeAdapter)
        {
            _securityService = securityService;
            _userContext = userContext;
            _dealTypeLocaleRepository = dealTypeLocaleRepository;
            _typeAdapter = typeAdapter;
        }

        public async Task<IEnumerable<DealTypeDTO>> GetLocalizedDealTypes()
        {
            Logger.Debug("DealTypeService: Getting all deal types for current user locale async");
            // The permission check comes before the query. CachedDealTypeService calls this method
            // only on a cache miss.
            _securityService.CanDo(DealAgg.ListTypes);
            // The locale comes from the user context, the same source CachedDealTypeService uses
            // for the locale in its cache key.
            var dealTypes = await _dealTypeLocaleRepository.FindAsync(DealTypeLocaleSpecifications.ByLocaleId(_userContext.LocaleId), DealTypeLocaleSpecifications.Sorted.ById());
            return _typeAdapter.Create<IEnumerable<DealTypeLocale>, IEnumerable<DealTypeDTO>>(dealTypes);
        }
    }
}
