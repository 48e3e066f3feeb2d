/*
 * Marks a deal as dead. It loads the deal, rejects a missing, executed or already-dead deal, and
 * checks permission. Then, sharing one repository context, it replaces any earlier dead-stage
 * information with a record built from the request, saves the deal's dead date and publishes a
 * dead-deal event. It returns the stored record, re-read for the user's locale, as a DTO.
 */
namespace Melvanex.Application.Services.Deal
{
    using Melvanex.Domain.Aggregates.DealAgg;
    using System;
    using System.Data.SqlClient;
    using System.Threading.Tasks;
    using Melvanex.DataAccess;
    using FastMapper;
    using Microsoft.AspNet.Identity;
    using Melvanex.Application.DTO.DealAgg;
    using Melvanex.Application.Exceptions;
    using static Melvanex.Application.Security.Activities;
    using Melvanex.Domain.Specifications;
    using Domain.Events.Deal;
    using Melvanex.Domain.Aggregates.JournalAgg;

    public partial class DealService : IDealService
    {
        /// <summary>
        /// Deals in this stage count as executed and are refused below.
        /// </summary>
        private const int ExecutedDealStageId = 4;

        public async Task<DealDeadStageInformationDTO> MakeDeadDeal(int dealId, DealDeadStageRequest request)
        {
            Logger.Debug($"DealService: marking deal as dead by id {dealId}");

            var deal = await _dealRepository.FindByIdAsync(dealId);

            if (deal == null)
            {
                throw new NotFoundException($"Unable to find Deal Id {dealId}");
            }

            // A non-null DateDead means the deal is already dead, so a repeated call throws
            // instead of adding a second record.
            if (deal.DealStageId == ExecutedDealStageId || deal.DateDead != null)
            {
                throw new BadRequestException("Executed or Dead deal can't be marked as Dead");
            }

            _securityService.CanDo(DealAgg.DeadDeal, deal);

            var dealStageInfo = await _dealStageInformationRepository.FindSingleAsync(DealDeadStageInformationSpecifications.ByDealId(deal.Id),
                DealDeadStageInformationSpecifications.Sorted.ById(true));

            // This is only set in memory here; UpdateAsync persists it inside the context.
            deal.DateDead = DateTime.UtcNow;

            using (var context = _dealRepository.CreateContext())
            {
                // Delete previous version of information (only one dead info is acceptable)
                if (dealStageInfo != null)
                {
                    // Deleting the earlier record first leaves one dead-information row per deal.
                    await _dealStageInformationRepository.DeleteAsync(dealStageInfo, context);
                }

                var newDealStageInformation = _typeAdapter.Create<DealDeadStageRequest, DealDeadStageInformation>(request);
                newDealStageInformation.DealId = deal.Id;
                await _dealRepository.UpdateAsync(deal, context);
                var id = await _dealStageInformationRepository.InsertAsync(newDealStageInformation, context);
                // The id returned by InsertAsync is what GetById uses to re-read the saved record.
                newDealStageInformation.Id = id;

                _eventBus.Publish(new DealDeadEvent(dealId, _userContext.UserId));

                var result = await _dealStageInformationRepository.GetById(newDealStageInformation.Id, _userContext.LocaleId);

                return _typeAdapter.Create<DealDeadStageInformation, DealDeadStageInformationDTO>(result);
            }
        }
    }
}
