/*
 * Handles uploading documents to a deal and adding or removing a deal's contacts. Each operation
 * loads the deal, rejects a missing or dead deal, checks the UpdateDeal permission, then writes
 * through a repository context and publishes an event on the event bus. An upload stores the file
 * in blob storage before it inserts the attachment row inside a ReadCommitted unit of work, then
 * adds the localized type name to the returned DTO. The contact methods make sure the
 * representative exists before they insert or delete the deal-representative link.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FastMapper;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Exceptions;
using static Melvanex.Application.Security.Activities;
using Melvanex.DataAccess.Base;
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
        public async Task<DealAttachmentDTO> UploadDocument(int dealId, int documentTypeId,
            DocumentFile attachmentFile)
        {
            Logger.Debug($"DealService: Upload file for deal id {dealId}");
            
            // The lookup filters by deal id and the current user's BrokerId, so a deal under
            // another broker surfaces as NotFoundException.
            var deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(dealId,_userContext.BrokerId),
                DealSpecifications.Sorted.ById(true));
            if (deal is null) throw new NotFoundException($"DealService: Unable to find deal Id {dealId}");
            // A non-null DateDead marks the deal as dead, and a dead deal is refused before the
            // permission check runs.
            if(deal.DateDead!=null) throw new BadRequestException($"Unable to update dead Deal Id {deal.Id}");
            _securityService.CanDo(DealAgg.UpdateDeal,deal);
           
            using (var context = _dealAttachmentRepository.CreateContext())
            {
                using (var unitOfWork = context.CreateUnitOfWork(System.Data.IsolationLevel.ReadCommitted))
                {
                    // The file goes to blob storage before any database write, and a null or empty
                    // URL aborts the upload before a row is inserted.
                    var blobUrl = await _blobStorageAgent.StorePrivateDocumentAsync(_dealAttachmentsBlobContainerName, attachmentFile);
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
                    // The Id returned by the insert is written back so the DTO mapped below
                    // carries the new key.
                    dealAttachment.Id=await _dealAttachmentRepository.InsertAsync(dealAttachment, context);
                    // The unit of work is saved before the event is published, so the event goes
                    // out only after the row is saved.
                    unitOfWork.SaveChanges();
                   
                    
                    _eventBus.Publish(new DealAttachmentAddedEvent(dealId, _userContext.UserId, dealAttachment.AttachmentTypeId, dealAttachment.FileName));
                    // The localized name is matched on documentTypeId, and if no localization has
                    // that Id, Type stays null in the result.
                    dealAttachment.Type = (await GetAttachmentTypeLocalizations()).FirstOrDefault(t => t.Id == documentTypeId)?.Value;

                    return _typeAdapter.Create<Domain.Aggregates.DealAgg.DealAttachment, DealAttachmentDTO>(dealAttachment);
                }
            }
        }

        public async Task AddContact(int dealId, int representativeId)
        {
            Logger.Debug($"DealService: adding contact {representativeId} to deal id {dealId}");
            // Unlike UploadDocument, this lookup goes by id alone, with no broker filter.
            var deal = await _dealRepository.FindByIdAsync(dealId);
            if (deal is null) throw new NotFoundException($"Unable to find Deal Id {dealId}");
            if(deal.DateDead!=null) throw new BadRequestException($"Unable to update dead Deal Id {deal.Id}");
            _securityService.CanDo(DealAgg.UpdateDeal, deal);
           
            var rep=await _representativeRepository.FindByIdAsync(representativeId);
            if (rep is null) throw new NotFoundException($"Unable to find Representative Id {representativeId}");
            using (var context = _dealRepresentativeRepository.CreateContext())
            {
                // The link row copies the ClientId of both the deal and the representative, along
                // with the two Ids.
                var dealRep = new Domain.Aggregates.DealAgg.DealRepresentative()
                {   DealClientId = deal.ClientId,
                    RepresentativeClientId = rep.ClientId,
                    RepresentativeId = rep.Id,
                    DealId = deal.Id
                };
                // The row is inserted straight into the context without a unit of work, and this
                // method does not look for an existing link between the same pair.
                _dealRepresentativeRepository.Insert(dealRep,context);
                _eventBus.Publish(new DealContactsUpdatedEvent(dealId, _userContext.UserId));
            }
        }

        public async Task RemoveContact(int dealId, int representativeId)
        {
            Logger.Debug($"DealService: removing contact {representativeId} from deal id {dealId}");
            var deal = await _dealRepository.FindByIdAsync(dealId);
            if (deal is null) throw new NotFoundException($"Unable to find Deal Id {dealId}");
            if(deal.DateDead!=null) throw new BadRequestException($"Unable to update dead Deal Id {deal.Id}");
            _securityService.CanDo(DealAgg.UpdateDeal, deal);
            
            // Because of this check, an unknown representative raises NotFoundException rather
            // than running a delete that matches nothing.
            var rep=await _representativeRepository.FindByIdAsync(representativeId);
            if (rep is null) throw new NotFoundException($"Unable to find Representative Id {representativeId}");
            using (var context = _dealRepresentativeRepository.CreateContext())
            {
                // The delete matches on both ids, and the event below is published whether or not
                // a row was removed.
                _dealRepresentativeRepository.Delete(DealRepresentativeSpecifications.ByDealIdAndRepresentativeId(dealId,representativeId),context);
                _eventBus.Publish(new DealContactsUpdatedEvent(dealId, _userContext.UserId));
            }
        }
    }
}
