/*
 * Creates and lists landlords through the repository, applying role and broker rules from the
 * current user context before touching data. Creation checks the activity permission and keeps the
 * admin roles to their own broker. It then rejects duplicate names within the broker and inserts
 * the landlord inside a unit of work. Finally it publishes a created event and maps the entity to
 * a short DTO. Listing applies the same broker restrictions, and a super admin may choose any
 * broker or none.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.DTO.LandlordAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.LandlordAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.LandlordAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;
using ILogger = Melvanex.Infrastructure.Logging.Base.ILogger;

namespace Melvanex.Application.Services.Landlord
{
    public class LandlordService : ILandlordService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        private readonly ILandlordRepository _landlordRepository;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        public LandlordService(ISecurityService securityService, ILandlordRepository landlordRepository, IUserContext<int> userContext, 
            ITypeAdapter typeAdapter, IEventBus eventBus)
        {
            _securityService = securityService;
            _landlordRepository = landlordRepository;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
        }

        public async Task<LandlordShortDTO> CreateAsync(CreateLandlordRequest request)
        {
            Logger.Debug($"LandlordService: Creating new landlord {request.Name} async " + request);
            _securityService.CanDo(LandlordAgg.CreateLandlord);
            // LandlordAdmin and TenantAdmin may only create for their own broker. With user broker
            // 5, a request for broker 7 throws. A request with no broker is allowed and is filled
            // in below.
            if ((_userContext.Role == RoleEnum.LandlordAdmin || _userContext.Role == RoleEnum.TenantAdmin)
                && request.BrokerId != null && request.BrokerId != _userContext.BrokerId)
                throw new AppSecurityException();

            // A missing broker defaults to the caller's. It stays null only when the caller has no
            // broker either, and that case is rejected.
            request.BrokerId = request.BrokerId ?? _userContext.BrokerId;
            if (request.BrokerId == null)
                throw new BadRequestException("BrokerId is required.");

            // Names must be unique only within a broker, so the same name under another broker
            // passes this check.
            var landlordWithSameName = await _landlordRepository.FindSingleAsync(
                LandlordSpecifications.ByNameAndBroker(request.Name, request.BrokerId),
                LandlordSpecifications.Sorted.ByName(true));
            if (landlordWithSameName != null)
                throw new AlreadyExistsException($"Landlord with same name already exists {request.Name}");

            var newLandlord = _typeAdapter.Create<CreateLandlordRequest, Domain.Aggregates.LandlordAgg.Landlord>(request);
            using (var unitOfWork = _landlordRepository.CreateContext())
            {
                // The generated id is assigned only after Commit returns. The published event and
                // the returned DTO both depend on that id.
                var id = await _landlordRepository.InsertAsync(newLandlord, unitOfWork);
                await unitOfWork.Commit();
                newLandlord.Id = id;
            }
            Logger.LogInfo("LandlordService: New landlord created async " + newLandlord);
            // The event is published after the unit of work completes, so a failed insert or
            // commit throws before any event goes out.
            _eventBus.Publish(new Domain.Events.Landlord.LandlordCreatedEvent(newLandlord.Id)); 
            return _typeAdapter.Create<Domain.Aggregates.LandlordAgg.Landlord, LandlordShortDTO>(newLandlord);
        }

        public async Task<IEnumerable<LandlordShortDTO>> GetAllAsync(int? brokerId = null)
        {
            Logger.Debug("LandlordService: Getting all landlords");
            _securityService.CanDo(LandlordAgg.ListLandlords);
            //Super admin
            if (_userContext.Role != RoleEnum.SuperAdmin && _userContext.BrokerId == null)
                throw new BadRequestException("Unable to get broker for request");

            // Other roles
            if ((_userContext.Role == RoleEnum.LandlordAdmin || _userContext.Role == RoleEnum.TenantAdmin)
                && brokerId != null && brokerId != _userContext.BrokerId)
                throw new AppSecurityException();

            // An admin role that asks for no broker is narrowed to its own broker. A super admin's
            // null broker id is passed to the repository unchanged.
            if ((_userContext.Role == RoleEnum.LandlordAdmin || _userContext.Role == RoleEnum.TenantAdmin) 
                && brokerId == null)
                brokerId = _userContext.BrokerId.Value;

            var landlords = await _landlordRepository.FindAllByBrokerIdAsync(brokerId);
            return _typeAdapter.Create<IEnumerable<Domain.Aggregates.LandlordAgg.Landlord>, IEnumerable<LandlordShortDTO>>(landlords);
        }
    }
}
