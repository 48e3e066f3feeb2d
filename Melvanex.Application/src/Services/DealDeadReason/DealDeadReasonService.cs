/*
 * Loads the lost-deal reasons for the current user's locale in three steps: a permission check, a
 * locale-filtered and id-sorted repository query, then one type-adapter mapping from entities to
 * DTOs. CachedDealDeadReasonService wraps this class and calls it only on a cache miss.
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

namespace Melvanex.Application.Services.DealDeadReason
{
    /// <summary>
    /// Uncached source of localized lost-deal reasons, guarded by the ListDeadReasons permission.
    /// </summary>
    public class DealDeadReasonService : IDealDeadReasonService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        /// <summary>
        /// The locale is read from this context on every call, not captured when the service is
        /// constructed.
        /// </summary>
        private readonly IUserContext<int> _userContext;
        private readonly IDealDeadStageReasonLocaleRepository _dealDeadStageReasonLocaleRepository;
        private readonly ITypeAdapter _typeAdapter;

        public DealDeadReasonService(ISecurityService securityService, IUserContext<int> userContext,
            IDealDeadStageReasonLocaleRepository dealDeadStageReasonLocaleRepository,
            ITypeAdapter typeAdapter)
        {
            _securityService = securityService;
            _userContext = userContext;
            _dealDeadStageReasonLocaleRepository = dealDeadStageReasonLocaleRepository;
            _typeAdapter = typeAdapter;
        }

        /// <summary>
        /// On a cache hit in CachedDealDeadReasonService this method is not called at all, so
        /// neither the permission check nor the query runs for that caller.
        /// </summary>
        public async Task<IEnumerable<DealDeadStageReasonDTO>> GetLocalizedDealDeadStageReasons()
        {
            Logger.Debug("DealDeadReasonService: Getting all deal dead stage Reasons for current user locale async");
            // The permission is checked before any read, so a denied user never reaches the
            // repository.
            _securityService.CanDo(DealAgg.ListDeadReasons);
            // The results are filtered to the current user's locale and ordered by id.
            var dealReasons = await _dealDeadStageReasonLocaleRepository.FindAsync(DealDeadStageReasonLocaleSpecifications.ByLocaleId(_userContext.LocaleId), DealDeadStageReasonLocaleSpecifications.Sorted.ById());
            // The adapter maps the whole sequence in one call. Its result, even an empty one, is
            // returned unchanged, and the decorator caches any non-null value.
            return _typeAdapter.Create<IEnumerable<DealDeadStageReasonLocale>, IEnumerable<DealDeadStageReasonDTO>>(dealReasons);
        }
    }
}
