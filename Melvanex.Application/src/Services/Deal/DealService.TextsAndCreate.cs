/*
 * Defines English and German text tables keyed by change type or by deal property, maps between
 * deal stages and their 1-based positions, and creates a new deal. CreateAsync maps the request to
 * a deal entity, stamps the caller's broker, checks permission and that the client exists for that
 * broker, then inserts the deal and its child rows (markets, space types, options with objects and
 * spaces, attachments, contacts) through one ReadCommitted unit of work. Attachment files go to
 * blob storage before their rows are written. After SaveChanges it reloads the full deal and
 * publishes a DealChangedEvent with no previous state, then returns the DTO mapped from the
 * entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.DocumentAgg;
using Melvanex.Application.DTO.ExecutedDealAgg;
using Melvanex.Application.Exceptions;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.DataAccess.Repositories.ExecutedDealAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Events;
using Melvanex.Domain.Events.Deal;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure;
using Melvanex.Infrastructure.Logging.Base;
using Newtonsoft.Json.Linq;
using Activities = Melvanex.Application.Security.Activities.DealAgg;
using DealStages = Melvanex.Domain.Aggregates.DealAgg.DealStages;

namespace Melvanex.Application.Services.Deal
{
    public partial class DealService : IDealService
    {
        #region "Consts"
        /// <summary>
        /// Short action titles per ChangeType; GermanActions below has the same eight keys, so a
        /// lookup that works in one language works in the other.
        /// </summary>
        private static readonly Dictionary<ChangeType, string> EnglishActions = new Dictionary<ChangeType, string>
        {
            {ChangeType.Create, "Deal created"},
            {ChangeType.Update, "Deal details updated"},
            {ChangeType.UpdateContact, "Contacts updated"},
            {ChangeType.UpdateOption, "Options updated "},
            {ChangeType.AddAttachment, "Attachment added"},
            {ChangeType.RemoveAttachment, "Attachment removed"},
            {ChangeType.UpdateStage, "Stage changed"},
            {ChangeType.UpdateDead, "Deal dead"}
        };

        private static readonly Dictionary<ChangeType, string> GermanActions = new Dictionary<ChangeType, string>
        {
            {ChangeType.Create, "[DEU] Deal created"},
            {ChangeType.Update, "[DEU] Deal details updated"},
            {ChangeType.UpdateContact, "[DEU] Contacts updated"},
            {ChangeType.UpdateOption, "[DEU] Options updated "},
            {ChangeType.AddAttachment, "[DEU] Attachment added"},
            {ChangeType.RemoveAttachment, "[DEU] Attachment removed"},
            {ChangeType.UpdateStage, "[DEU] Stage changed"},
            {ChangeType.UpdateDead, "[DEU] Deal dead"}
        };

        /// <summary>
        /// Longer descriptions per ChangeType; the AddAttachment and RemoveAttachment entries have
        /// no language prefix and consist of two placeholders followed by a verb, while UpdateStage
        /// takes the old stage as {0} and the new one as {1}.
        /// </summary>
        private static readonly Dictionary<ChangeType, string> GermanContents = new Dictionary<ChangeType, string>
        {
            {ChangeType.Create, "[DEU] Initial creation"},
            {ChangeType.Update, "[DEU] General description"},
            {ChangeType.UpdateContact, "[DEU] Deal contacts were updated"},
            {ChangeType.UpdateOption, "[DEU] Deal options were updated"},
            {ChangeType.AddAttachment, "{0} {1} added"},
            {ChangeType.RemoveAttachment, "{0} {1} removed"},
            {ChangeType.UpdateStage, "[DEU] Stage changed from {0} to {1}"},
            {ChangeType.UpdateDead, "[DEU] Deal marked as Dead"}
        };

        /// <summary>
        /// English counterpart of GermanContents with the same eight keys and the same placeholder
        /// layout.
        /// </summary>
        private static readonly Dictionary<ChangeType, string> EnglishContents = new Dictionary<ChangeType, string>
        {
            {ChangeType.Create, "Initial creation"},
            {ChangeType.Update, "General description"},
            {ChangeType.UpdateContact, "Deal contacts were updated"},
            {ChangeType.UpdateOption, "Deal options were updated"},
            {ChangeType.AddAttachment, "{0} {1} added"},
            {ChangeType.RemoveAttachment, "{0} {1} removed"},
            {ChangeType.UpdateStage, "Stage changed from {0} to {1}"},
            {ChangeType.UpdateDead, "Deal marked as Dead"} 
        };

        /// <summary>
        /// Keys pair a FullDeal property name with the kind of change; {0} is the old value and
        /// {1} the new one, e.g. area 100 to 120 gives "Required area changed from 100
        /// m&lt;sup&gt;2&lt;/sup&gt; to 120 m&lt;sup&gt;2&lt;/sup&gt;". The text contains HTML
        /// markup, so it is meant for HTML display.
        /// </summary>
        private static readonly Dictionary<Tuple<string, PropertyChangeType>, string> EnglishPropertyContents = new Dictionary<Tuple<string, PropertyChangeType>, string>
        {
            {Tuple.Create(nameof(FullDeal.ClientName), PropertyChangeType.Update), "Client changed from {0} to {1}"},
            {Tuple.Create(nameof(FullDeal.StartDate), PropertyChangeType.Update), "Start date changed from {0} to {1}"},
            {Tuple.Create(nameof(FullDeal.LeadUserDisplayName), PropertyChangeType.Add), "Deal Lead {0} added"},
            {Tuple.Create(nameof(FullDeal.LeadUserDisplayName), PropertyChangeType.Update), "Deal Lead changed from {0} to {1}"},
            {Tuple.Create(nameof(FullDeal.LeadUserDisplayName), PropertyChangeType.Remove), "Deal Lead {0} deleted"},
            {Tuple.Create(nameof(FullDeal.SpaceTypes), PropertyChangeType.Update), "Options changed from ({0}) to ({1})"},
            {Tuple.Create(nameof(FullDeal.Markets), PropertyChangeType.Update), "Markets changed from ({0}) to ({1})"},
            { Tuple.Create(PropertyRentableArea, PropertyChangeType.Update), "Required area changed from {0} m<sup>2</sup> to {1} m<sup>2</sup>" }
        };

        /// <summary>
        /// German counterpart of EnglishPropertyContents with the same eight keys; Tuple compares
        /// by value, so a key built with Tuple.Create at lookup time finds these entries.
        /// </summary>
        private static readonly Dictionary<Tuple<string, PropertyChangeType>, string> GermanPropertyContents = new Dictionary<Tuple<string, PropertyChangeType>, string>
        {
            {Tuple.Create(nameof(FullDeal.ClientName), PropertyChangeType.Update), "[DEU] Client changed from {0} to {1}"},
            {Tuple.Create(nameof(FullDeal.StartDate), PropertyChangeType.Update), "[DEU] Start date changed from {0} to {1}"},
            {Tuple.Create(nameof(FullDeal.LeadUserDisplayName), PropertyChangeType.Add), "[DEU] Deal Lead {0} added"},
            {Tuple.Create(nameof(FullDeal.LeadUserDisplayName), PropertyChangeType.Update), "[DEU] Deal Lead changed from {0} to {1}"},
            {Tuple.Create(nameof(FullDeal.LeadUserDisplayName), PropertyChangeType.Remove), "[DEU] Deal Lead {0} deleted"},
            {Tuple.Create(nameof(FullDeal.SpaceTypes), PropertyChangeType.Update), "[DEU] Options changed from ({0}) to ({1})"},
            {Tuple.Create(nameof(FullDeal.Markets), PropertyChangeType.Update), "[DEU] Markets changed from ({0}) to ({1})"},
            { Tuple.Create(PropertyRentableArea, PropertyChangeType.Update), "[DEU] Required area changed from {0} m<sup>2</sup> to {1} m<sup>2</sup>" }
        };

        /// <summary>
        /// Gives each stage its 1-based position, Inquiry 1 through Executed 5; any DealStages
        /// value not listed has no entry, and the indexer would throw KeyNotFoundException for it.
        /// </summary>
        private static readonly Dictionary<DealStages, int> DealStageToPositionDictionary =
            new Dictionary<DealStages, int>
            {
                { DealStages.Inquiry, 1 },
                { DealStages.Qualified, 2 },
                { DealStages.Negotiations, 3 },
                { DealStages.BRLOutOfConcept, 4 },
                { DealStages.Executed, 5 },
            };

        /// <summary>
        /// Exact inverse of DealStageToPositionDictionary; a stage added to one map must be added
        /// to the other, or a round trip such as Negotiations to 3 and back would fail.
        /// </summary>
        private static readonly Dictionary<int, DealStages> PositionToDealStageDictionary = new Dictionary<int, DealStages>
        {
            { 1, DealStages.Inquiry },
            { 2, DealStages.Qualified },
            { 3, DealStages.Negotiations },
            { 4, DealStages.BRLOutOfConcept },
            { 5, DealStages.Executed },
        };
        #endregion

        /// <summary>
        /// One static logger shared by every DealService instance.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public async Task<DealDTO> CreateAsync(CreateDealRequest request)
        {
            // The request is written through its ToString, so the log shows whatever that override
            // produces.
            Logger.Debug($"DealService: Creating new deal async {request}");

            var dealEntity = _typeAdapter.Create<CreateDealRequest, Domain.Aggregates.DealAgg.Deal>(request);
            // When the user context carries a broker id it overrides any broker id the mapper set;
            // when it is null the mapped value stays.
            if (_userContext.BrokerId != null) dealEntity.BrokerId = _userContext.BrokerId.Value;

            // Runs after the broker id is set, so the permission check sees the deal with the
            // broker it will be stored under.
            _securityService.CanDo(Activities.CreateDeal, dealEntity);

            // The lookup is scoped to the broker, so a client id belonging to another broker
            // counts as not found and raises BadRequestException before anything is written.
            var client = await _clientRepository.FindByIdForBrokerAsync(dealEntity.ClientId, dealEntity.BrokerId);
            if (client == null)
            {
                throw new BadRequestException($"Unable to find client Id {dealEntity.ClientId}");
            }

            // Creation time is stored in UTC.
            dealEntity.DateCreated = DateTime.UtcNow;
            // Every new deal starts at Inquiry, whatever stage the request carried.
            dealEntity.DealStageId = (int)DealStages.Inquiry;
            // This timestamp uses local server time rather than UTC.
            dealEntity.LastSetInquiryStageAt = DateTime.Now;

            // Every insert below passes this dbContext, so all rows for the deal go through the
            // same ReadCommitted unit of work, ended by dbScope.SaveChanges near the end of the
            // block.
            using (var dbContext = _dealRepository.CreateContext()) 
            using (var dbScope = dbContext.CreateUnitOfWork(System.Data.IsolationLevel.ReadCommitted))
            {
                // The deal row must be inserted first: its returned id is written back onto the
                // entity and every child row below references it.
                var dealId = await _dealRepository.InsertAsync(dealEntity, dbContext);
                dealEntity.Id = dealId;

                // One DealMarket row per market id in the request; nothing here filters
                // duplicates, so a repeated id gives a repeated row.
                foreach (var market in request.Markets)
                {
                    _dealMarketRepository.Insert(new DealMarket
                    {
                        DealId = dealEntity.Id,
                        MarketId = market
                    }, dbContext);
                }

                // Same pattern as markets, one DealSpaceType row per space type id.
                foreach (var spaceType in request.SpaceTypes)
                {
                    _dealSpaceTypeRepository.Insert(new DealSpaceType
                    {
                        DealId = dealEntity.Id,
                        SpaceTypeId = spaceType
                    }, dbContext);
                }

                // Options are written as a three-level tree, parent first: the DealOption id links
                // each DealOptionObject, whose id links its DealOptionSpace rows; an option with 2
                // objects of 3 spaces each gives 1 + 2 + 6 = 9 rows.
                foreach (var option in request.Options)
                {
                    var optionId = _dealOptionRepository.Insert(new DealOption
                    {
                        DealId = dealEntity.Id,
                    }, dbContext);

                    foreach (var optionObject in option.Objects)
                    {
                        var optionObjectId = _dealOptionObjectRepository.Insert(new DealOptionObject
                        {
                            DealOptionId = optionId,
                            AssetObjectId = optionObject.AssetObjectId,
                            IsFullyAssigned = optionObject.IsFullyAssigned
                        }, dbContext);

                        foreach (var space in optionObject.Spaces)
                        {
                            _dealOptionSpaceRepository.Insert(new DealOptionSpace
                            {
                                DealOptionObjectId = optionObjectId,
                                SpaceId = space.SpaceId
                            }, dbContext);
                        }
                    }
                }

                // Each attachment is uploaded to the private blob container first, and the
                // returned blob name becomes the row's Url.
                foreach (var attachment in request.Attachments)
                {
                    var blobName = await _blobStorageAgent.StorePrivateDocumentAsync(
                        _dealAttachmentsBlobContainerName,
                        _typeAdapter.Create<DocumentFileDTO, DataAccess.ServiceAgents.File.DocumentFile>(attachment.DocumentFile)
                    );
                    // A null or empty blob name is treated as a failed upload; the AppException
                    // ends the create before SaveChanges is reached.
                    if (string.IsNullOrEmpty(blobName))
                    {
                        throw new AppException("Couldn't save document to azure");
                    }

                    var dealAttachment = new DealAttachment
                    {
                        AttachmentTypeId = attachment.TypeId,
                        DealId = dealEntity.Id,
                        UploadDate = DateTime.Now,
                        Url = blobName,
                        FileName = attachment.DocumentFile.OriginalFileName,
                        FileType = attachment.DocumentFile.ContentType
                    };
                    dealAttachment.Id = await _dealAttachmentRepository.InsertAsync(dealAttachment, dbContext);
                }

                // save contacts
                foreach (var representativeId in request.Representatives)
                {
                    // The lookup is limited to contacts of request.ClientId under the deal's
                    // broker; an id outside that set raises NotFoundException and no later contact
                    // is processed.
                    var representative = await _representativeRepository.FindSingleAsync( RepresentativeSpecifications.ByClientIdAndId(request.ClientId, representativeId, dealEntity.BrokerId), RepresentativeSpecifications.Sorted.ById(true));
                    if (representative == null)
                    {
                        throw new NotFoundException($"Unable to find contact id {representativeId} for client id {request.ClientId}");
                    }

                    // DealClientId comes from the request, while RepresentativeClientId and
                    // RepresentativeId come from the record found above.
                    var dealRep = new DealRepresentative
                    {
                        DealClientId = request.ClientId,
                        RepresentativeClientId = representative.ClientId, // ClientId is the Client ID of the contact
                        RepresentativeId = representative.Id, // Id is the contact Id
                        DealId = dealEntity.Id
                    };

                    _dealRepresentativeRepository.Insert(dealRep, dbContext);
                }

                // Called once, after every child row has been inserted, so an exception in any
                // earlier step skips it.
                dbScope.SaveChanges();
                // write deal post creation
                var newDeal = await _fullDealRepository.GetAsync(dealEntity.Id, _userContext.BrokerId, _userContext.LocaleId);

                // A null previous state alongside the new deal marks this change as a creation for
                // event handlers.
                _eventBus.Publish(new DealChangedEvent( null, newDeal, _userContext.UserId));
            }

            // Maps the entity rather than newDeal, so the result holds the request-mapped fields
            // plus the Id, broker, stage and dates set in this method, not data joined by the
            // full-deal read.
            return _typeAdapter.Create<Domain.Aggregates.DealAgg.Deal, DealDTO>(dealEntity);
        }
    }
}
