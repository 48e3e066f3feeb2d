namespace Melvanex.Application.Services.Deal
{
    using Melvanex.Domain.Aggregates.DealAgg;
    using Melvanex.Domain.Aggregates.CalendarEventAgg;
    using System;
    using System.Data.SqlClient;
    using System.Threading.Tasks;
    using Melvanex.DataAccess;
    using Melvanex.Infrastructure.Middleware.Abstractions;
    using Melvanex.Domain.Aggregates.CoreAgg;
    using FastMapper;
    using Microsoft.AspNet.Identity;
    using Melvanex.Application.DTO.CalendarEventAgg;
    using Melvanex.Application.DTO.CoreAgg;
    using Melvanex.Application.DTO.DealAgg;
    using Melvanex.Application.Exceptions;
    using Melvanex.Application.Mapper;
    using Melvanex.Application.Security.Activities;
    using Melvanex.Application.ViewModels.DealAgg;
    using Melvanex.Domain.Aggregates.AlertAgg;
    using Melvanex.Domain.Base;
    using Melvanex.Domain.Specifications;
    using Melvanex.Domain.Specifications.Deal;
    using Melvanex.Domain.Specifications.CalendarEvent;
    using Domain.Events.Alert;
    using Melvanex.Application.DTO.AttachmentAgg;
    using Melvanex.Domain.Entities.AttachmentAgg;
    using Melvanex.Domain.Specifications.Attachment;
    using Melvanex.Application.DTO.BlackBoxAgg;
    using Melvanex.Domain.Entities.BlackBoxAgg;
    using Domain.Events.Deal;
    using Domain.Events.CalendarEvent;
    using Melvanex.Domain.Aggregates.JournalAgg;
    using Melvanex.Application.DTO.JournalAgg;
    using Melvanex.Domain.Specifications.Journal;
    using Melvanex.Domain.Aggregates.WorkflowStepAgg;
    using Melvanex.Application.DTO.WorkflowStepAgg;
    using Melvanex.Application.DTO.ViewModels.DealAgg;

    public partial class DealService : IDealService
    {
        private const int ExecutedDealStageId = 4;

        /// <summary>
        /// Marks a deal as dead and replaces any earlier dead-stage information with the data in
        /// the request. Fails with NotFoundException for an unknown id and with BadRequestException
        /// when the deal is executed or already dead. Returns the stored record as reloaded for the
        /// caller's locale.
        /// </summary>
        public async Task<DealDeadStageInformationDTO> MarkDeadAsync(int dealId, DealDeadStageRequest request)
        {
            Logger.Debug($"DealService: marking deal as dead by id {dealId}");

            var deal = await _dealRepository.FindByIdAsync(dealId);

            if (deal == null)
            {
                throw new NotFoundException($"Unable to find Deal Id {dealId}");
            }

            // A deal that already has DateDead set counts as dead whatever its stage. This check
            // runs before the permission check, so an invalid state is reported before access is
            // refused.
            if (deal.DealStageId == ExecutedDealStageId || deal.DateDead != null)
            {
                throw new BadRequestException("Executed or Dead deal can't be marked as Dead");
            }

            _securityService.CanDo(DealAgg.DeadDeal, deal);

            // The lookup and the permission check run before the context opens. Nothing is written
            // if the user may not mark the deal dead.
            var dealStageInfo = await _dealStageInformationRepository.FindSingleAsync(DealDeadStageInformationSpecifications.ByDealId(deal.Id),
                DealDeadStageInformationSpecifications.Sorted.ById(true));

            // The date is set before the context opens, but it is persisted only by UpdateAsync
            // below.
            deal.DateDead = DateTime.UtcNow;

            using (var context = _dealRepository.CreateContext())
            {
                // Delete previous version of information (only one dead info is acceptable)
                if (dealStageInfo != null)
                {
                    await _dealStageInformationRepository.DeleteAsync(dealStageInfo, context);
                }

                var newDealStageInformation = _typeAdapter.Create<DealDeadStageRequest, DealDeadStageInformation>(request);
                newDealStageInformation.DealId = deal.Id;
                await _dealRepository.UpdateAsync(deal, context);
                // The new row's id comes from the insert return value and is copied back, so the
                // reload below can find the row.
                var id = await _dealStageInformationRepository.InsertAsync(newDealStageInformation, context);
                newDealStageInformation.Id = id;

                _eventBus.Publish(new DealDeadEvent(dealId, _userContext.UserId));

                // The record is reloaded instead of mapping the inserted entity. The result then
                // reflects the stored row for the current user's locale.
                var result = await _dealStageInformationRepository.GetById(newDealStageInformation.Id, _userContext.LocaleId);

                return _typeAdapter.Create<DealDeadStageInformation, DealDeadStageInformationDTO>(result);
            }
        }
    }
}
