/*
 * Loads localized deal stages from the repository and maps them to DTOs through the type adapter.
 * Both methods make the ListStages permission check first, then query IDealStageLocaleRepository
 * with a locale specification sorted by id. The list uses the locale from the user context. The
 * single lookup uses the stage and locale ids given by the caller and turns a missing row into
 * NotFoundException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.DealStage
{
    public class DealStageService : IDealStageService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly IDealStageLocaleRepository _dealStageLocaleRepository;
        private readonly ITypeAdapter _typeAdapter;

        public DealStageService(ISecurityService securityService, IUserContext<int> userContext,
            IDealStageLocaleRepository dealStageLocaleRepository,
            ITypeAdapter typeAdapter)
        {
            _securityService = securityService;
            _userContext = userContext;
            _dealStageLocaleRepository = dealStageLocaleRepository;
            _typeAdapter = typeAdapter;
        }

        public async Task<IEnumerable<DealStageDTO>> GetLocalizedDealStages()
        {
            Logger.Debug("DealStageService: Getting all deal stages for current user locale async");
            // The check comes before the repository call, so it runs on every call that reaches
            // this class; hits in CachedDealStageService return without getting here.
            _securityService.CanDo(DealAgg.ListStages);
            var dealStages = await _dealStageLocaleRepository.FindAsync(DealStageLocaleSpecifications.ByLocaleId(_userContext.LocaleId), DealStageLocaleSpecifications.Sorted.ById());
            return _typeAdapter.Create<IEnumerable<DealStageLocale>, IEnumerable<DealStageDTO>>(dealStages);
        }

        public async Task<DealStageDTO> GetLocalizedDealStage(int stageId, int localeId)
        {
            Logger.Debug($"DealStageService: Getting localized deal stage name Id {stageId} async");
            _securityService.CanDo(DealAgg.ListStages);
            var dealStage = await _dealStageLocaleRepository.FindSingleAsync(DealStageLocaleSpecifications.ByIdAndLocaleId(stageId, localeId), DealStageLocaleSpecifications.Sorted.ById());
            // A null from FindSingleAsync means there is no row for that stage and locale pair.
            // The message names both ids, so stage 7 in locale 4 reports stage Id 7 locale Id 4.
            if (dealStage == null)
            {
                throw new NotFoundException($"Unable to find localized name for stage Id {stageId} locale Id {localeId}");
            }
            return _typeAdapter.Create<DealStageLocale, DealStageDTO>(dealStage);
        }
    }
}
