/*
 * Returns the deal dead-stage outcomes translated into the current user's locale, after a
 * ListDeadOutcomes permission check that names no deal. The repository filters rows by the
 * context's LocaleId and orders them with the by-id sort. The type adapter then maps the entity
 * list to DTOs. Because the result depends on the locale, a cache in front of this service has to
 * key on the locale as well.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.DealDeadOutcome
{
    public class DealDeadOutcomeService : IDealDeadOutcomeService
    {
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly IDealDeadStageOutcomeLocaleRepository _dealDeadStageOutcomeLocaleRepository;
        private readonly ITypeAdapter _typeAdapter;
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public DealDeadOutcomeService(ISecurityService securityService, IUserContext<int> userContext,
            IDealDeadStageOutcomeLocaleRepository dealDeadStageOutcomeLocaleRepository, ITypeAdapter typeAdapter)
        {
            _securityService = securityService;
            _userContext = userContext;
            _dealDeadStageOutcomeLocaleRepository = dealDeadStageOutcomeLocaleRepository;
            _typeAdapter = typeAdapter;
        }

        public async Task<IEnumerable<DealDeadStageOutcomeDTO>> GetLocalizedDealDeadStageOutcomes()
        {
            Logger.Debug("DealDeadOutcomeService: Getting all deal dead stage outcomes for current user locale async");              
            // The permission check comes before the repository query and takes no target entity,
            // since the outcome list is not tied to a single deal.
            _securityService.CanDo(DealAgg.ListDeadOutcomes);           
            // ByLocaleId keeps only rows of the user's locale, and Sorted.ById(true) sets the
            // order in which the list is returned.
            var outcomes = await _dealDeadStageOutcomeLocaleRepository.FindAsync(
                specification: DealDeadStageOutcomeLocaleSpecifications.ByLocaleId(_userContext.LocaleId),
                order: DealDeadStageOutcomeLocaleSpecifications.Sorted.ById(true));
            return _typeAdapter.Create<IEnumerable<DealDeadStageOutcomeLocale>, IEnumerable<DealDeadStageOutcomeDTO>>(outcomes);
        }
    }
}
