/*
 * Application service that lists, fetches, searches, creates, updates and deletes the
 * representatives of one client. When the user context role is SuperUser, lookups pass a null
 * broker id; for other users they pass the user's broker id. Create and update run their writes in
 * one repository context and a ReadCommitted unit of work, and may clear the IsMain flag on the
 * current main representative so the client keeps a single main one. After each write the service
 * publishes a ContractChangedEvent for each of the client's contracts and a ClientChangedEvent.
 * Permission checks go through the security service: CanDo for single records, TryCanDo to filter
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.RepresentativeAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.DataAccess.Repositories.RepresentativeAgg;
using Melvanex.DataAccess.Repositories.ContractAgg;
using Melvanex.Domain.Events.Client;
using Melvanex.Domain.Events.Contract;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;
using System.Data;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.RepresentativeAgg;
using Melvanex.Domain.Aggregates.ContractAgg;

namespace Melvanex.Application.Services.Representative
{
    public class RepresentativeService : IRepresentativeService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly ISecurityService _securityService;
        private readonly IRepresentativeRepository _representativeRepository;
        private readonly IClientRepository _clientRepository;
        private readonly IContractRepository _contractRepository;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        public RepresentativeService(
            ISecurityService securityService, 
            IClientRepository clientRepository, 
            IRepresentativeRepository representativeRepository, 
            IContractRepository contractRepository,
            IUserContext<int> userContext, 
            ITypeAdapter typeAdapter,
            IEventBus eventBus)
        {
            _securityService = securityService;
            _representativeRepository = representativeRepository;
            _clientRepository = clientRepository;
            _contractRepository = contractRepository;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
        }

        /// <summary>
        /// Needs the ListRepresentatives permission, then loads the client's representatives sorted
        /// by name. ProcessEntities checks each one for read access and drops those that fail
        /// instead of throwing.
        /// </summary>
        public async Task<IEnumerable<RepresentativeDTO>> GetAllByClientIdAsync(int clientId)
        {
            Logger.Debug($"RepresentativeService: Getting all representatives by client Id");
            _securityService.CanDo(RepresentativeAgg.ListRepresentatives);
            var representatives = await _representativeRepository.FindAsync(RepresentativeSpecifications.ByClientId(clientId), RepresentativeSpecifications.Sorted.ByName(true));
            return ProcessEntities(representatives);
        }

        public async Task<RepresentativeDTO> GetByIdAndClientIdAsync(int clientId, int id)
        {
            Logger.Debug($"RepresentativeService: Getting representative by clientId and Id");
            // For non-super users BrokerId is read with .Value, so a user context with no broker
            // id throws InvalidOperationException here.
            bool superUser = _userContext.Role == UserRoles.SuperUser;
            var representative = 
                await 
                    _representativeRepository.FindSingleAsync(RepresentativeSpecifications.ByClientIdAndId(clientId, id, superUser ? (int?)null : _userContext.BrokerId.Value),
                    RepresentativeSpecifications.Sorted.ByName(true));
            // With throwExceptions left true, a missing record becomes NotFoundException and a
            // found one must pass the ReadRepresentative check.
            return ProcessEntity(representative, id);
        }

        /// <summary>
        /// Runs its checks in this order: create permission, client exists for this broker, name is
        /// unused within the client, main-representative rule. Only after all pass does it write.
        /// </summary>
        public async Task<RepresentativeDTO> CreateAsync(ClientRepresentativeRequest request, int clientId)
        {
            Logger.Debug($"RepresentativeService: Creating new representative {request.Name} async {request}");
            _securityService.CanDo(RepresentativeAgg.CreateRepresentative);

            bool superUser = _userContext.Role == UserRoles.SuperUser;

            // The lookup is scoped by broker, so a client that belongs to another broker is
            // reported as not found.
            var client =
                await
                    _clientRepository.FindSingleAsync(ClientSpecifications.ById(clientId, superUser ? (int?)null : _userContext.BrokerId.Value),
                        ClientSpecifications.Sorted.ById(true));

            if (client == null)
            {
                throw new NotFoundException($"Client with id {clientId} not found");
            }

            // Uniqueness is checked by client id and name only.
            var representative =
                await
                    _representativeRepository.FindSingleAsync(
                        RepresentativeSpecifications.ByClientIdAndName(clientId, request.Name),
                        RepresentativeSpecifications.Sorted.ById(true));

            if (representative != null)
            {
                throw new AlreadyExistsException($"Representative with same name already exists {request.Name}");
            }

            var main =
                await
                    _representativeRepository.FindSingleAsync(
                        RepresentativeSpecifications.MainByClientId(clientId, superUser ? (int?)null : _userContext.BrokerId.Value),
                        RepresentativeSpecifications.Sorted.ById(true));

            // A client with no main representative yet can only gain a main one. For example, a
            // client with no representatives and request.IsMain false gives BadRequestException.
            if (main == null && !request.IsMain)
            {
                throw new BadRequestException("Client must have 1 main representative");
            }

            var representativeEntity = _typeAdapter.Create<ClientRepresentativeRequest, Domain.Aggregates.RepresentativeAgg.Representative>(request);

            // BrokerId is copied from the client, not from the user context, so a super user's new
            // record takes the client's broker.
            representativeEntity.BrokerId = client.BrokerId;
            representativeEntity.ClientId = clientId;

            // The demotion and the insert share this context and unit of work, and SaveChanges is
            // called only after both have run.
            using (var context = _representativeRepository.CreateContext())
            {
                using (var unitOfWork = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
                {
                    // If the new record is main, the existing main is set to non-main first, so
                    // the client keeps a single main representative.
                    if (representativeEntity.IsMain && main != null)
                    {
                        main.IsMain = false;
                        await _representativeRepository.UpdateAsync(main, context);
                    }

                    var id = await _representativeRepository.InsertAsync(representativeEntity, context);

                    // The id returned by the insert is written back so the returned DTO carries
                    // it.
                    representativeEntity.Id = id;

                    Logger.LogInfo($"RepresentativeService: New representative created async {representativeEntity}");

                    // Contract events here are published inside the unit of work, before
                    // SaveChanges.
                    var contracts = await _contractRepository.GetContractsByClientId(clientId);
                    //add contracts versioning
                    foreach (var contract in contracts)
                    {
                        _eventBus.Publish(new ContractChangedEvent(contract.MasterContractId));
                    }

                    _eventBus.Publish(new ClientChangedEvent(clientId));

                    unitOfWork.SaveChanges();
                }
            }

            // A second ClientChangedEvent is published after the unit of work and context are
            // disposed.
            _eventBus.Publish(new ClientChangedEvent(clientId));

            return _typeAdapter.Create<Domain.Aggregates.RepresentativeAgg.Representative, RepresentativeDTO>(representativeEntity);

        }


        public async Task<RepresentativeDTO> UpdateAsync(ClientRepresentativeRequest request, int clientId)
        {
            Logger.Debug($"RepresentativeService: Updating representative {request.Id} async {request}");

            bool superUser = _userContext.Role == UserRoles.SuperUser;

            // The lookup is scoped by broker. The update permission is then checked against the
            // loaded entity, not the request.
            var representative = await _representativeRepository.FindSingleAsync(
                RepresentativeSpecifications.ByClientIdAndId(clientId, request.Id, superUser ? (int?)null : _userContext.BrokerId.Value),
                RepresentativeSpecifications.Sorted.ById(true));

            if (representative == null)
            {
                throw new NotFoundException($"Unable to find representative Id {request.Id}");
            }

            _securityService.CanDo(RepresentativeAgg.UpdateRepresentative, representative);

            var representativeByName =
                await
                    _representativeRepository.FindSingleAsync(
                        RepresentativeSpecifications.ByClientIdAndName(clientId, request.Name),
                        RepresentativeSpecifications.Sorted.ById(true));

            // A match on the name is allowed when it is the record being updated, so saving
            // without renaming does not clash.
            if (representativeByName != null && representativeByName.Id != representative.Id)
            {
                throw new AlreadyExistsException($"Representative with same name already exists {request.Name}");
            }

            var main =
                await
                    _representativeRepository.FindSingleAsync(
                        RepresentativeSpecifications.MainByClientId(clientId, superUser ? (int?)null : _userContext.BrokerId.Value),
                        RepresentativeSpecifications.Sorted.ById(true));

            // The current main representative cannot simply be unset. For example, if
            // representative 5 is main, a request with Id 5 and IsMain false throws; the same
            // request for a non-main representative 7 passes.
            if (!request.IsMain && main != null && main.Id == request.Id)
            {
                throw new BadRequestException("Client must have 1 main representative");
            }

            // Only these request fields are copied onto the loaded entity; Id, ClientId and
            // BrokerId keep their stored values.
            representative.CompanyName = request.CompanyName;
            representative.IsBroker= request.IsBroker;
            representative.Email = request.Email;
            representative.IsMain = request.IsMain;
            representative.MobilePhone = request.MobilePhone;
            representative.Name = request.Name;
            representative.OfficePhone = request.OfficePhone;
            representative.Position = request.Position;

            using (var context = _representativeRepository.CreateContext())
            {
                using (var unitOfWork = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
                {
                    // Promoting a representative that is not main clears IsMain on the current
                    // main one within the same unit of work.
                    if (representative.IsMain && main != null && main.Id != representative.Id)
                    {
                        main.IsMain = false;
                        await _representativeRepository.UpdateAsync(main, context);
                    }

                    await _representativeRepository.UpdateAsync(representative, context);

                    Logger.LogInfo($"RepresentativeService: Representative updated async {representative}");

                    _eventBus.Publish(new ClientChangedEvent(clientId));

                    unitOfWork.SaveChanges();
                }
            }

            // Unlike CreateAsync, contracts are loaded and their events published only after the
            // unit of work and context are disposed.
            var contracts = await _contractRepository.GetContractsByClientId(clientId);
            //add contracts versioning
            foreach (var contract in contracts)
            {
                _eventBus.Publish(new ContractChangedEvent(contract.MasterContractId));
            }

            _eventBus.Publish(new ClientChangedEvent(clientId));

            return _typeAdapter.Create<Domain.Aggregates.RepresentativeAgg.Representative, RepresentativeDTO>(representative);
        }

        public async Task DeleteAsync(int id, int clientId)
        {
            Logger.Debug($"RepresentativeService: Deleting representative {id} async ");

            bool superUser = _userContext.Role == UserRoles.SuperUser;
            // The record is loaded first so the delete permission can be checked against the
            // actual entity.
            var representative = await _representativeRepository.FindSingleAsync(RepresentativeSpecifications.ByClientIdAndId(clientId, id, superUser ? (int?)null : _userContext.BrokerId.Value), RepresentativeSpecifications.Sorted.ById(true));

            if (representative == null)
            {
                throw new NotFoundException($"Unable to find representative Id {id}");
            }
            
            _securityService.CanDo(RepresentativeAgg.DeleteRepresentative, representative);

            using (var context = _representativeRepository.CreateContext())
            {
                // The delete reuses the same client, id and broker filter. It runs in a context
                // but with no unit of work or SaveChanges call.
                await _representativeRepository.DeleteAsync(RepresentativeSpecifications.ByClientIdAndId(clientId, id, superUser ? (int?)null : _userContext.BrokerId.Value), context);

                _eventBus.Publish(new ClientChangedEvent(clientId));

                Logger.LogInfo($"RepresentativeService: Representative deleted async {id}");
            }
            // Contract events follow once the context is disposed, and then a second
            // ClientChangedEvent.
            var contracts = await _contractRepository.GetContractsByClientId(clientId);
            //add contracts versioning
            foreach (var contract in contracts)
            {
                _eventBus.Publish(new ContractChangedEvent(contract.MasterContractId));
            }
            _eventBus.Publish(new ClientChangedEvent(clientId));
        }

        /// <summary>
        /// Unlike the other methods, a non-super user with no broker id gets BadRequestException
        /// instead of a failed .Value. Search text and maxResults are passed unchanged to the
        /// repository, and results are mapped without per-record read checks.
        /// </summary>
        public async Task<IEnumerable<RepresentativeDTO>> Search(int clientId, string search = null, int? maxResults = null)
        {
            Logger.Debug($"RepresentativeService: Searching representatives by search string {search}");
            _securityService.CanDo(RepresentativeAgg.ListRepresentatives);
            int? brokerId;
            if (_userContext.Role == UserRoles.SuperUser)
            {
                brokerId = null;
            }
            else
            {
                if (_userContext.BrokerId == null)
                {
                    throw new BadRequestException("Unable to get broker for request");
                }

                brokerId = _userContext.BrokerId;
            }
            var representatives = await _representativeRepository.Search(clientId, search, brokerId, maxResults);
            return _typeAdapter.Create<IEnumerable<Domain.Aggregates.RepresentativeAgg.Representative>,
                IEnumerable<RepresentativeDTO>>(representatives);
        }


        #region Private helpers

        /// <summary>
        /// Passes throwExceptions false, so records the user may not read come back as null and are
        /// filtered out. ToList runs all checks and mappings before the method returns.
        /// </summary>
        private IEnumerable<RepresentativeDTO> ProcessEntities(IEnumerable<Domain.Aggregates.RepresentativeAgg.Representative> representatives)
        {
            return representatives.Select(representative => ProcessEntity(representative, representative.Id, false))
                .Where(processed => processed != null).ToList();
        }

        /// <summary>
        /// Maps one entity to a DTO after a read-permission check. throwExceptions chooses between
        /// throwing, for single lookups, and returning null, for list filtering.
        /// </summary>
        private RepresentativeDTO ProcessEntity(Domain.Aggregates.RepresentativeAgg.Representative representative, int representativeId, bool throwExceptions = true)
        {
            if (representative == null)
            {

                if (throwExceptions)
                {
                    throw new NotFoundException($"Unable to find representative Id {representativeId}");
                }

                return null;
            }


            // In throwing mode CanDo is relied on to raise on denial, then the entity is mapped.
            if (throwExceptions)
            {
                _securityService.CanDo(RepresentativeAgg.ReadRepresentative, representative);
                return _typeAdapter.Create<Domain.Aggregates.RepresentativeAgg.Representative, RepresentativeDTO>(representative);
            }

            // TryCanDo's boolean decides between a mapped DTO and null; there is no exception on
            // denial or on a missing record.
            return _securityService.TryCanDo(RepresentativeAgg.ReadRepresentative, representative)
                ? _typeAdapter.Create<Domain.Aggregates.RepresentativeAgg.Representative, RepresentativeDTO>(representative)
                : null;

        }

        #endregion
    }
}
