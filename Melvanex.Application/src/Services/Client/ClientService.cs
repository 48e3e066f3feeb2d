/*
 * Implements client create, read, list, search and update operations, scoping each by the caller's
 * role and broker from the user context before using the client repository. Broker admins and
 * operators are held to their own broker, with a missing BrokerId filled in from the context,
 * while admins must name a broker when creating or updating. Single reads check ReadClient on the
 * loaded client, while the list and search paths use the non-throwing check so denied clients are
 * dropped instead of failing the call. Writes check name uniqueness within a broker, persist
 * inside a repository-created unit of work, publish a created or changed event with the client id,
 * and map the entity to a DTO through the type adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Events.Client;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;
using static Melvanex.Domain.Specifications.ClientSpecifications;

namespace Melvanex.Application.Services.Client
{
    using Client = Melvanex.Domain.Aggregates.ClientAgg.Client;
    using Role = Melvanex.Domain.Aggregates.ClientAgg.Role;

    public class ClientService : IClientService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        private readonly IClientRepository _clientRepository;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        public ClientService(ISecurityService securityService, IClientRepository clientRepository,
            IUserContext<int> userContext, ITypeAdapter typeAdapter, IEventBus eventBus)
        {
            this._securityService = securityService;
            this._clientRepository = clientRepository;
            this._userContext = userContext;
            this._typeAdapter = typeAdapter;
            this._eventBus = eventBus;
        }

        /// <summary>
        /// Resolves the target broker by role, rejects a duplicate name within that broker, then
        /// inserts the client as Active and returns it mapped through the adapter; request.BrokerId
        /// may be overwritten on the caller's request object.
        /// </summary>
        public async Task<ClientShortDTO> CreateAsync(CreateClientRequest request)
        {
            Logger.Debug($"ClientService: Creating new client {request.Name} async " + request);
            // The CreateClient permission is checked before any broker checks or repository
            // access.
            _securityService.CanDo(ClientAgg.CreateClient);

            var isAdmin = _userContext.Role == (int)Role.Admin;
            // Operators get the same broker scoping as broker admins.
            var isBrokerAdmin = _userContext.Role == (int)Role.BrokerAdmin ||
                                _userContext.Role == (int)Role.BrokerOperator; ;
            // Example: a broker admin of broker 3 sending BrokerId 4 is rejected, while sending
            // null gets 3 filled in below.
            if (isBrokerAdmin && request.BrokerId != null && request.BrokerId != _userContext.BrokerId)
            {
                throw new AppSecurityException();
            }

            if (isBrokerAdmin && request.BrokerId == null)
            {
                request.BrokerId = _userContext.BrokerId;
            }
            
            // Roles that are neither admin nor a broker role skip both adjustments, so their
            // BrokerId is used exactly as sent.
            if (isAdmin)
            {
                if (request.BrokerId == null)
                {
                    throw new BadRequestException("BrokerId is required.");
                }
            }

            // The lookup uses the name and the resolved BrokerId, so it has to run after the
            // broker adjustments above.
            var existingClient = await _clientRepository.FindSingleAsync(ByNameAndBroker(request.Name, request.BrokerId), Sorted.ById());
            if (existingClient != null)
            {
                throw new AlreadyExistsException($"Client with same name already exists {request.Name}");
            }

            var client = _typeAdapter.Create<CreateClientRequest, Client>(request);
            // State is set after mapping, so it overrides whatever the adapter produced.
            client.State = ClientState.Active;
                        
            var unitOfWork = _clientRepository.CreateContext();
            using (unitOfWork)
            {
                // The generated id is copied back onto the entity, so the event and the returned
                // DTO carry it.
                var clientId = await _clientRepository.InsertAsync(client, unitOfWork);

                client.Id = clientId;

                Logger.LogInfo("ClientService: New client created async " + client);

                // The event is published inside the using block, after the insert has returned.
                _eventBus.Publish(new ClientCreatedEvent(client.Id));

                return _typeAdapter.Create<Client, ClientDTO>(client);
            }
        }

        /// <summary>
        /// Broker roles get only their own broker's clients, with brokerId defaulting to it; an
        /// admin's brokerId, including null, goes to the repository unchanged.
        /// </summary>
        public async Task<IEnumerable<ClientShortDTO>> GetAllAsync(int? brokerId = null)
        {
            Logger.Debug("ClientService: Getting all clients");
            _securityService.CanDo(ClientAgg.ListClients);
            
            var role = _userContext.Role;
            var isAdmin = role == (int)Role.Admin;
            // Any non-admin needs a broker in context, which also means the .Value read further
            // down has a value.
            if (!isAdmin)
            {
                if (_userContext.BrokerId == null)
                    throw new BadRequestException("Unable to get broker for request");
            }


            bool isBrokerAdmin = role == (int)Role.BrokerAdmin || role == (int)Role.BrokerOperator;
            if (isBrokerAdmin)
            {
                if (brokerId != null && brokerId != _userContext.BrokerId)
                {
                    throw new AppSecurityException();
                }

            }

            if (isBrokerAdmin && brokerId == null)
            {
                // The .Value read cannot throw here: broker roles are non-admin, so the check
                // above ensured BrokerId is set.
                brokerId = _userContext.BrokerId.Value;
            }

            var clients = await _clientRepository.FindAllByBrokerIdAsync(brokerId);

            // Clients the caller may not read are dropped rather than failing the whole list.
            return ProcessEntities(clients);
        }

        /// <summary>
        /// Shares UpdateClient with UpdateBasicDataAsync; the request's runtime type decides which
        /// adapter mapping runs.
        /// </summary>
        public async Task<ClientDTO> UpdateAsync(UpdateClientRequest request)
        {
            Logger.Debug($"ClientService: Updating client async {request.Id} " + request);

            return await UpdateClient(request);
        }

        public async Task<ClientDTO> GetAsync(int id)
        {
            Logger.Debug($"ClientService: Getting Client Id {id} async");

            var role = _userContext.Role;
            var isUserAdmin = role == (int)Role.Admin;
            // Only the BrokerAdmin role scopes this lookup by broker; other roles, operators
            // included, pass null.
            var isUserBrokerAdmin = role == (int)Role.BrokerAdmin;
            if (!isUserAdmin)
            {
                if (_userContext.BrokerId == null)
                    throw new BadRequestException("Unable to get broker for request");
            }

            // This branch is taken only for BrokerAdmin, a non-admin role that passed the BrokerId
            // check, so .Value has a value.
            int? brokerId = isUserBrokerAdmin ? _userContext.BrokerId.Value : (int?)null;
            var client = await _clientRepository.FindByIdForBrokerAsync(id, brokerId);
            if (client == null)
            {
                throw new NotFoundException($"Client with id={id} not found.");
            }

            _securityService.CanDo(ClientAgg.ReadClient, client);

            // ProcessEntity with throwExceptions true repeats the ReadClient check and then maps
            // to ClientDTO.
            return ProcessEntity(client, id, true);
        }

        public async Task<ClientFullDTO> GetFullClientAsync(int id)
        {
            Logger.Debug($"ClientService: Getting Client Id {id} async");

            var role = _userContext.Role;
            var isUserAdmin = role == (int)Role.Admin;
            // Both BrokerAdmin and BrokerOperator have the lookup restricted to their broker;
            // every other role passes null.
            var isNotBrokerAdmin = role != (int)Role.BrokerAdmin && role != (int)Role.BrokerOperator;
            if (!isUserAdmin)
            {
                if (_userContext.BrokerId == null)
                    throw new BadRequestException("Unable to get broker for request");
            }

            int? brokerId = isNotBrokerAdmin ? (int?)null : _userContext.BrokerId.Value;
            var client = await _clientRepository.FindFullClientByIdForBrokerAsync(id, brokerId);
            if (client == null)
            {
                throw new NotFoundException($"Client with id={id} not found.");
            }

            _securityService.CanDo(ClientAgg.ReadClient, client);
            
            return ProcessFullEntity(client, id, true);
        }

        public async Task<ClientDTO> UpdateBasicDataAsync(UpdateClientBasicDataRequest request)
        {
            Logger.Debug($"ClientService: Updating client basic data async {request.Id} " + request);

            return await UpdateClient(request);
        }

        /// <summary>
        /// The role check comes first, so a missing role fails before the broker check; maxResults
        /// is passed straight to the repository.
        /// </summary>
        public async Task<IEnumerable<ClientDTO>> SearchByName(string searchString, int? maxResults)
        {
            Logger.Debug($"ClientService: Searching clients by search string  {searchString}");

            if (_userContext.Role == null)
                throw new BadRequestException("Unable to get user role");

            var isUserAdmin = _userContext.Role == (int)Role.Admin;

            if (!isUserAdmin)
            {
                if (_userContext.BrokerId == null)
                    throw new BadRequestException("Unable to get broker for request");
            }

            _securityService.CanDo(ClientAgg.ListClients);

            // Admins search with a null broker filter, and everyone else is limited to the broker
            // in context.
            int? brokerId = isUserAdmin ? null : _userContext.BrokerId;
            var items = await _clientRepository.Search(searchString, brokerId, maxResults);
            
            // ProcessEntity with throwExceptions false returns null for denied clients, which the
            // Where removes; ToList materializes the result before it is returned.
            return items.Select(client => ProcessEntity(client, client.Id, false)).Where(processed => processed != null).ToList();
        }

        /// <summary>
        /// Resolves the broker the same way CreateAsync does, loads the client by id, checks
        /// UpdateClient permission on it, rejects a name clash with another client in the target
        /// broker, then applies the request and saves.
        /// </summary>
        private async Task<ClientDTO> UpdateClient(UpdateClientBasicDataRequest request)
        {
            var role = _userContext.Role;
            var isUserAdmin = role == (int)Role.Admin;
            var isUserBrokerAdmin = role == (int)Role.BrokerAdmin || role == (int)Role.BrokerOperator;
            if (isUserBrokerAdmin)
            {
                if (request.BrokerId != null && request.BrokerId != _userContext.BrokerId)
                {
                    throw new AppSecurityException();
                }

                if (request.BrokerId == null)
                {
                    request.BrokerId = _userContext.BrokerId;
                }
            }

            if (isUserAdmin)
            {
                if (request.BrokerId == null)
                {
                    throw new BadRequestException("BrokerId is required.");
                }
            }

            // The client is loaded by id alone, without a broker filter.
            var client = await _clientRepository.FindByIdAsync(request.Id);
            if (client == null)
            {
                throw new NotFoundException($"Unable to find client Id {request.Id}");
            }

            _securityService.CanDo(ClientAgg.UpdateClient, client);
            
            var existingClient = await _clientRepository.FindSingleAsync(
                AnotherWithNameAndBroker(request.Id, request.Name, request.BrokerId), Sorted.ById());
            // The Id comparison keeps the client's own record from counting as a clash. Example:
            // renaming client 5 to a name held by client 7 under the same broker throws, while
            // keeping client 5's current name does not.
            if (existingClient != null && existingClient.Id != client.Id)
            {
                throw new AlreadyExistsException($"Client with same name already exists {request.Name}");
            }

            // The cast gives the adapter call the static type UpdateClientRequest, so the
            // adapter's mapping for that type is chosen instead of the one for the basic-data
            // request type.
            if (request is UpdateClientRequest)
            {
                this._typeAdapter.Update(request as UpdateClientRequest, client);
            }
            else
            {
                this._typeAdapter.Update(request, client);
            }

            var unitOfWork = _clientRepository.CreateContext();

            using (unitOfWork)
            {
                await _clientRepository.UpdateAsync(client, unitOfWork);

                Logger.LogInfo($"ClientService: Client updated {client.Id} " + request);

                // ClientChangedEvent is published for both full and basic-data updates.
                _eventBus.Publish(new ClientChangedEvent(client.Id));

                return _typeAdapter.Create<Client, ClientDTO>(client);
            }
        }

        /// <summary>
        /// Uses the non-throwing path, so a null or unreadable client becomes null and is filtered
        /// out.
        /// </summary>
        private IEnumerable<ClientShortDTO> ProcessEntities(IEnumerable<Client> clients)
        {
            return clients.Select(client => ProcessShortEntity(client, client.Id, false)).Where(processed => processed != null).ToList();
        }

        /// <summary>
        /// With throwExceptions true, a missing client raises NotFoundException and access goes
        /// through CanDo; with false, a missing or denied client yields null for the caller to
        /// filter.
        /// </summary>
        private ClientDTO ProcessEntity(Client client, int clientId, bool throwExceptions = true)
        {
            if (client == null)
            {
                if (throwExceptions)
                {
                    throw new NotFoundException($"Unable to find client Id {clientId}");
                }

                return null;
            }

            if (throwExceptions)
            {
                _securityService.CanDo(ClientAgg.ReadClient, client);

                return _typeAdapter.Create<Client, ClientDTO>(client);
            }

            var accessGranted = _securityService.TryCanDo(ClientAgg.ReadClient, client);
            if (accessGranted)
            {
                return _typeAdapter.Create<Client, ClientDTO>(client);
            }

            return null;
        }

        /// <summary>
        /// Same flow as ProcessEntity, but mapping to ClientFullDTO.
        /// </summary>
        private ClientFullDTO ProcessFullEntity(Client client, int clientId, bool throwExceptions = true)
        {
            if (client == null)
            {
                if (throwExceptions)
                {
                    throw new NotFoundException($"Unable to find client Id {clientId}");
                }

                return null;
            }

            if (throwExceptions)
            {
                _securityService.CanDo(ClientAgg.ReadClient, client);

                return _typeAdapter.Create<Client, ClientFullDTO>(client);
            }

            var accessGranted = _securityService.TryCanDo(ClientAgg.ReadClient, client);
            if (accessGranted)
            {
                return _typeAdapter.Create<Client, ClientFullDTO>(client);
            }

            return null;
        }

        /// <summary>
        /// Same flow as ProcessEntity, but mapping to ClientShortDTO; ProcessEntities relies on its
        /// null return for denied clients.
        /// </summary>
        private ClientShortDTO ProcessShortEntity(Client client, int clientId, bool throwExceptions = true)
        {
            if (client == null)
            {
                if (throwExceptions)
                {
                    throw new NotFoundException($"Unable to find client Id {clientId}");
                }

                return null;
            }

            if (throwExceptions)
            {
                _securityService.CanDo(ClientAgg.ReadClient, client);

                return _typeAdapter.Create<Client, ClientShortDTO>(client);
            }

            var accessGranted = _securityService.TryCanDo(ClientAgg.ReadClient, client);
            if (accessGranted)
            {
                return _typeAdapter.Create<Client, ClientShortDTO>(client);
            }

            return null;
        }


    }
}
