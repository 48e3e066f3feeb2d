using System;
using System.Linq;
using System.Threading.Tasks;
using FastMapper;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.Helpers.DapperPage;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security.Activities;
using Melvanex.Application.UserContext.Base;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Queries.Request;
using Melvanex.DataAccess.Repositories.Interfaces;
using Melvanex.DataAccess.ServiceAgents.Azure.BlobStorage;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Events.Deal;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Deal
{
    public partial class DealService:IDealService
    {
        public async Task<DealAttachmentDTO> UploadFileAsync(int dealId, DocumentFile attachmentFile,
            int documentTypeId)
        {
            Logger.Debug($"DealService: Upload file for deal id {dealId}");
            
            // The deal is looked up through the current broker, so a deal belonging to another
            // broker gives NotFound here rather than a permission failure.
            var deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(dealId,_userContext.BrokerId),
                DealSpecifications.Sorted.ById(true));
            if (deal is null) throw new NotFoundException($"DealService: Unable to find deal Id {dealId}");
            // A deal with DateDead set is treated as closed and never accepted for change; this
            // check comes before the permission check.
            if(deal.DateDead!=null) throw new BadRequestException($"Unable to update dead Deal Id {deal.Id}");
            _securityService.CanDo(DealAgg.UpdateDeal,deal);
           
            using (var context = _dealAttachmentRepository.CreateContext())
            {
                using (var unitOfWork = context.CreateUnitOfWork(System.Data.IsolationLevel.ReadCommitted))
                {
                    // The blob is written before the attachment row is inserted. If the insert or
                    // SaveChanges then throws, the stored document remains in the container
                    // without a row pointing to it.
                    var blobUrl = await _blobStorageAgent.StorePrivateDocumentAsync(_dealAttachmentsBlobContainerName, attachmentFile);
                    // An empty or null URL ends the upload before any row is written, so an
                    // attachment never has an empty Url.
                    if (string.IsNullOrEmpty(blobUrl)) throw new AppException("Couldn't save document to azure");
                    var dealAttachment = new Domain.Aggregates.DealAgg.DealAttachment()
                    {
                        AttachmentTypeId = documentTypeId,
                        DealId = dealId,
                        UploadDate = DateTime.Now,
                        Url = blobUrl,
                        FileName = attachmentFile.OriginalFileName,
                        FileType = attachmentFile.ContentType
                    };
                    // The id comes back from the insert and is copied onto the entity, so both the
                    // event and the returned DTO carry it.
                    dealAttachment.Id=await _dealAttachmentRepository.InsertAsync(dealAttachment, context);
                    unitOfWork.SaveChanges();
                   
                    
                    // Published only after SaveChanges, so subscribers are never told about an
                    // attachment whose row was not committed.
                    _eventBus.Publish(new DealAttachmentAddedEvent(dealId, _userContext.UserId, dealAttachment.AttachmentTypeId, dealAttachment.FileName));

                    return _typeAdapter.Create<Domain.Aggregates.DealAgg.DealAttachment, DealAttachmentDTO>(dealAttachment);
                }
            }
        }

        public async Task AddContactAsync(int representativeId, int dealId)
        {
            Logger.Debug($"DealService: adding contact {representativeId} to deal id {dealId}");
            // These lookups use FindByIdAsync without the broker filter, unlike the upload and
            // update paths. Only the permission check below guards the deal.
            var deal = await _dealRepository.FindByIdAsync(dealId);
            if (deal is null) throw new NotFoundException($"Unable to find Deal Id {dealId}");
            if(deal.DateDead!=null) throw new BadRequestException($"Unable to update dead Deal Id {deal.Id}");
            _securityService.CanDo(DealAgg.UpdateDeal, deal);
           
            var rep=await _representativeRepository.FindByIdAsync(representativeId);
            if (rep is null) throw new NotFoundException($"Unable to find Representative Id {representativeId}");
            using (var context = _dealRepresentativeRepository.CreateContext())
            {
                // The contact row copies the client id of both the deal and the representative,
                // taken from the loaded records rather than from the caller.
                var dealRep = new Domain.Aggregates.DealAgg.DealRepresentative()
                {   DealClientId = deal.ClientId,
                    RepresentativeClientId = rep.ClientId,
                    RepresentativeId = rep.Id,
                    DealId = deal.Id
                };
                // No unit of work wraps this insert, and the event is published as soon as Insert
                // returns.
                _dealRepresentativeRepository.Insert(dealRep,context);
                _eventBus.Publish(new DealContactsUpdatedEvent(dealId, _userContext.UserId));
            }
        }

        public async Task RemoveContactAsync(int representativeId, int dealId)
        {
            Logger.Debug($"DealService: removing contact {representativeId} from deal id {dealId}");
            var deal = await _dealRepository.FindByIdAsync(dealId);
            if (deal is null) throw new NotFoundException($"Unable to find Deal Id {dealId}");
            if(deal.DateDead!=null) throw new BadRequestException($"Unable to update dead Deal Id {deal.Id}");
            _securityService.CanDo(DealAgg.UpdateDeal, deal);
            
            var rep=await _representativeRepository.FindByIdAsync(representativeId);
            if (rep is null) throw new NotFoundException($"Unable to find Representative Id {representativeId}");
            using (var context = _dealRepresentativeRepository.CreateContext())
            {
                // The delete goes by deal and representative id together, so only that one link is
                // removed. The representative lookup above only makes a missing representative
                // give NotFound.
                _dealRepresentativeRepository.Delete(DealRepresentativeSpecifications.ByDealIdAndRepresentativeId(dealId,representativeId),context);
                _eventBus.Publish(new DealContactsUpdatedEvent(dealId, _userContext.UserId));
            }
        }

        public async Task<DealFullDTO> UpdateDealDetailsAsync(UpdateDealDetailsRequest request)
        {
            Logger.Debug($"DealService:Update deal id {request.Id}");
            // Validation runs before any read, so an invalid request never touches the database.
            request.Validate();
            Melvanex.Domain.Aggregates.DealAgg.Deal deal;
            deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(request.Id,_userContext.BrokerId),DealSpecifications.Sorted.ById(true));
            if (deal is null) throw new NotFoundException($"DealService: Unable to find deal Id {request.Id}");
            _securityService.CanDo(DealAgg.UpdateDeal, deal);
            // The full deal is loaded before any change. It is written back and mapped to the
            // result as it was read, so the returned DTO shows the state before the field updates
            // below.
            var fullDeal = await _fullDealRepository.FindSingleAsync(
                FullDealSpecifications.ById(request.Id, _userContext.BrokerId));
            using (var context = _dealRepository.CreateContext())
            {
                using (var unitOfWork = context.CreateUnitOfWork(System.Data.IsolationLevel.ReadCommitted))
                {
                    // Computed before the deal is changed. Only accessible ids the request leaves
                    // out are collected, so each list holds the markets or space types this user
                    // may see but did not send.
                    var preservedMarkets = _userContext.AccessibleMarkets.FindAll(id => !request.Markets.Contains(id));
                    var preservedSpaceTypes = _userContext.AccessibleSpaceTypes.FindAll(id => !request.SpaceTypes.Contains(id));
                    deal.Description = request.Description;
                    deal.DateLost = request.DateLost;
                    deal.Note = request.Note;
                    deal.SqFt = request.SqFt;
                    deal.dateExpires = request.DateExpires;
                    deal.SalesLeadMethodId = request.SalesLeadMethodId;
                    deal.SalesTypeId = request.SalesTypeId;
                    deal.PriorInterestId = request.PriorInterestId;
                    deal.MoveInDateRequirementTypeId = request.MoveInDateRequirementTypeId;
                    deal.ConstructionTypeId = request.ConstructionTypeId;
                    deal.IsAdvertised = request.IsAdvertised;
                    deal.MoveInDate = request.MoveInDate;
                    deal.OpenedInVirtualOffice = request.OpenedInVirtualOffice;
                    deal.ClosedInVirtualOffice = request.ClosedInVirtualOffice;
                    await _dealRepository.UpdateAsync(deal, context);
                    await _fullDealRepository.UpdateAsync(fullDeal);
                    // clientMarket
                    await _clientMarketRepository
                        .DeleteAsync(ClientMarketSpecifications.ByClient(deal.ClientId, preservedMarkets.ToArray()));
                    // Every requested market is inserted again for the client after the delete
                    // above, so a market kept in the request is recreated rather than left
                    // untouched.
                    foreach (var marketId in request.Markets)
                    {
                        await _clientMarketRepository.InsertAsync(new ClientMarket
                        {
                            ClientId = deal.ClientId,
                            MarketId = marketId
                        }, context);
                    }

                    // clientSpaceType
                    await _clientSpaceTypeRepository
                        .DeleteAsync(
                            ClientSpaceTypeSpecifications.ByClient(deal.ClientId, preservedSpaceTypes.ToArray()));
                    // Same delete-then-reinsert order as for markets, applied to space types.
                    foreach (var spaceTypeId in request.SpaceTypes)
                    {
                        await _clientSpaceTypeRepository.InsertAsync(new Domain.Aggregates.SpaceAgg.ClientSpaceType
                        {
                            ClientId = deal.ClientId,
                            SpaceTypeId = spaceTypeId
                        }, context);
                    }

                    // The deal update and the market and space-type inserts share this context and
                    // are committed here. The full-deal update and the two deletes are called
                    // without the context.
                    unitOfWork.SaveChanges();
                }
            }

            var dto = _typeAdapter.Create<Domain.Aggregates.DealAgg.FullDeal, DealFullDTO>(fullDeal);
            // Published after the unit of work is disposed, so the event follows the commit.
            _eventBus.Publish(new DealUpdatedEvent(dto.Id, _userContext.UserId));
            return dto;
        }
    }
}
