/*
 * Builds by hand, in its constructor, the full set of application services one request would use,
 * and exposes them by interface type through Get. Repositories and identity managers go onto an
 * OWIN context first. Shared collaborators (user context, event bus, type adapter, security
 * service) are then made once and handed to every service, most of which are wrapped in a cached
 * decorator over one process-wide cache. Services that others depend on are built before their
 * dependents and registered afterwards. The HttpContext starts with an unauthenticated principal,
 * and UseSignedInUser swaps in the OWIN sign-in principal after a sign-in.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Claims;
using System.Web;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security.DataProtection;
using Melvanex.Application.ChangeTracker;
using Melvanex.Application.Context;
using Melvanex.Application.Identity.Managers;
using Melvanex.Application.Security;
using Melvanex.Application.Services.Asset;
using Melvanex.Application.Services.AssetObject;
using Melvanex.Application.Services.Broker;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Client;
using Melvanex.Application.Services.Contract;
using Melvanex.Application.Services.ContractComment;
using Melvanex.Application.Services.Deal;
using Melvanex.Application.Services.DealComment;
using Melvanex.Application.Services.DealDeadOutcome;
using Melvanex.Application.Services.DealDeadReason;
using Melvanex.Application.Services.DealStage;
using Melvanex.Application.Services.DealType;
using Melvanex.Application.Services.Email;
using Melvanex.Application.Services.ExportData;
using Melvanex.Application.Services.Floor;
using Melvanex.Application.Services.Funnel;
using Melvanex.Application.Services.Industry;
using Melvanex.Application.Services.Landlord;
using Melvanex.Application.Services.Locale;
using Melvanex.Application.Services.Market;
using Melvanex.Application.Services.Marketplace;
using Melvanex.Application.Services.MasterContract;
using Melvanex.Application.Services.Registration;
using Melvanex.Application.Services.RenewalStrategy;
using Melvanex.Application.Services.Representative;
using Melvanex.Application.Services.Role;
using Melvanex.Application.Services.Rollover;
using Melvanex.Application.Services.Settings;
using Melvanex.Application.Services.Space;
using Melvanex.Application.Services.SpaceAvailability;
using Melvanex.Application.Services.SpaceType;
using Melvanex.Application.Services.StackingPlan;
using Melvanex.Application.Services.Statistics;
using Melvanex.Application.Services.User;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.AssetObjectAgg;
using Melvanex.DataAccess.Repositories.AttachmentTypeAgg;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.DataAccess.Repositories.ContractAgg;
using Melvanex.DataAccess.Repositories.ContractCommentAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.ExecutedDealAgg;
using Melvanex.DataAccess.Repositories.ExportDataAgg;
using Melvanex.DataAccess.Repositories.FloorAgg;
using Melvanex.DataAccess.Repositories.FunnelAgg;
using Melvanex.DataAccess.Repositories.IndustryAgg;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.DataAccess.Repositories.LandlordAgg;
using Melvanex.DataAccess.Repositories.LocaleAgg;
using Melvanex.DataAccess.Repositories.MarketAgg;
using Melvanex.DataAccess.Repositories.MarketplaceAgg;
using Melvanex.DataAccess.Repositories.MasterContractAgg;
using Melvanex.DataAccess.Repositories.RepresentativeAgg;
using Melvanex.DataAccess.Repositories.RoleAgg;
using Melvanex.DataAccess.Repositories.RolloverAgg;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.DataAccess.Repositories.SpaceAvailabilityAgg;
using Melvanex.DataAccess.Repositories.SpecialSymbolAgg;
using Melvanex.DataAccess.Repositories.StackingPlanAgg;
using Melvanex.DataAccess.Repositories.StatisticsAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.DataAccess.Repositories.UserInvitationAgg;
using Melvanex.DataAccess.Repositories.UserInvitationHistoryAgg;
using Melvanex.DataAccess.ServiceAgents;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Export;
using Melvanex.Infrastructure.Messaging.Base;
using Melvanex.Infrastructure.Queues;

namespace Melvanex.Example
{
    /// <summary>
    /// The object graph one web request of the host would build: concrete services inside their
    /// cached decorators, an OWIN context holding the repositories and identity managers, and an
    /// HttpContext whose user is the signed-in principal.
    /// </summary>
    public class Composition
    {
        /// <summary>
        /// One cache for the process, as the host kept one for all requests.
        /// </summary>
        private static readonly IAppCacheProvider CacheProvider = new AppCacheProvider();

        /// <summary>
        /// Maps each service interface to its single instance. Add keys by the generic argument
        /// rather than the runtime type, so Get&lt;IUserService&gt;() returns the
        /// CachedUserService, while asking for a concrete class finds nothing.
        /// </summary>
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        /// <summary>
        /// Shared holder of the repositories and identity managers. The same instance is passed to
        /// the identity factories, IdentityService, SecurityService and UserService, and it
        /// supplies the principal read in UseSignedInUser.
        /// </summary>
        private readonly IOwinContext _owinContext = new OwinContext();
        private readonly HttpContext _httpContext;

        public Composition()
        {
            _httpContext = new HttpContext(new HttpRequest(string.Empty, "http://localhost/", string.Empty), new HttpResponse(TextWriter.Null))
            {
                User = new ClaimsPrincipal(new ClaimsIdentity())
            };

            // These four repositories are single instances shared between the OWIN context and
            // several services; for example, userRepository reaches UserContext, SecurityService,
            // UserService and RegistrationService. Most other repositories below are created new
            // for each service that takes them.
            var userRepository = new UserRepository();
            var brokerRepository = new BrokerRepository();
            var specialSymbolRepository = new SpecialSymbolRepository();
            var invitationRepository = new UserInvitationRepository();
            // The repositories are placed on the context before the identity managers' Create
            // calls below, which receive this same context.
            _owinContext.Set<IUserRepository>(userRepository);
            _owinContext.Set<IBrokerRepository>(brokerRepository);
            _owinContext.Set<IRoleRepository>(new RoleRepository());
            // Set infers its type argument, so each manager is stored under its own class. The
            // user manager gets a DPAPI data protection provider; the other two factories get
            // default options.
            _owinContext.Set(IdentityUserManager.Create(new IdentityFactoryOptions<IdentityUserManager> { DataProtectionProvider = new DpapiDataProtectionProvider("Melvanex") }, _owinContext));
            _owinContext.Set(IdentitySignInManager.Create(new IdentityFactoryOptions<IdentitySignInManager>(), _owinContext));
            _owinContext.Set(IdentityRoleManager.Create(new IdentityFactoryOptions<IdentityRoleManager>(), _owinContext));

            // UserContext receives the same HttpContext object whose User UseSignedInUser later
            // replaces, and the resulting userContext is passed to almost every service built
            // below.
            var userContext = new UserContext(userRepository, brokerRepository, _httpContext);
            // One bus serves every service. Per EventBus.Publish, each published event goes at
            // once to whichever of these two handlers implements IEventHandler for its type, and
            // the cache handler is given the same process-wide cache the decorators use.
            var eventBus = new EventBus(new CacheService(CacheProvider), new ChangeTrackingService());
            var typeAdapter = new FastMapperTypeAdapter();
            var securityService = new SecurityService(_owinContext, userContext, userRepository, brokerRepository);
            var passwordService = new PasswordService();
            // The cached decorators do not share one constructor order: some take (inner, cache,
            // userContext), others (cache, inner, userContext), and the rollover and contract ones
            // (inner, userContext, cache). A new or moved decorator must follow its own
            // constructor.
            var brokerService = new CachedBrokerService(new BrokerService(securityService, brokerRepository, specialSymbolRepository, new AzureBlobStorageServiceAgent(), typeAdapter, eventBus), CacheProvider, userContext);
            // The deal stage and space type services are built ahead of the registrations because
            // DealService below takes these cached instances. The same objects are registered
            // later, so callers and DealService share them.
            var dealStageService = new CachedDealStageService(CacheProvider, new DealStageService(securityService, userContext, new DealStageLocaleRepository(), typeAdapter), userContext);
            var spaceTypeService = new CachedSpaceTypeService(CacheProvider, new SpaceTypeService(securityService, userContext, new SpaceTypeLocaleRepository(), typeAdapter), userContext);
            var industryService = new CachedIndustryService(CacheProvider, new IndustryService(new IndustryLocaleRepository(), typeAdapter, userContext), userContext);
            var clientService = new CachedClientService(new ClientService(securityService, new ClientRepository(), userContext, typeAdapter, eventBus), CacheProvider, userContext);
            // Built in dependency order: FloorService takes spaceService, AssetObjectService takes
            // floorService, and AssetService further down takes all three. Reordering these lines
            // would use a local before it is assigned, which does not compile.
            var spaceService = new CachedSpaceService(CacheProvider, new SpaceService(new AssetRepository(), new AssetObjectRepository(), new FloorsRepository(), new FullSpaceRepository(),
                new SpaceRepository(), new ContractRepository(), new DealRepository(), securityService, userContext, typeAdapter, eventBus), userContext);
            var floorService = new CachedFloorService(CacheProvider, new FloorService(new AssetRepository(), new AssetObjectRepository(), new FloorsRepository(), spaceService,
                userContext, securityService, typeAdapter, eventBus), userContext);
            var assetObjectService = new CachedAssetObjectService(CacheProvider, new AssetObjectService(new AssetRepository(), new AssetObjectRepository(), new FloorsRepository(),
                userContext, securityService, typeAdapter, floorService, eventBus), userContext);
            // Left without a cache decorator. This one instance goes to DealService and
            // ContractService and is registered as IMasterContractService unchanged.
            var masterContractService = new MasterContractService(securityService, new AssetRepository(), new ContractRepository(), new MasterContractRepository(),
                new MasterContractAttachmentRepository(), new AttachmentTypeLocaleRepository(), new SpaceRepository(), userContext, new AzureBlobStorageServiceAgent(), typeAdapter, eventBus);
            // The cached deal service is also handed to ContractService, MarketplaceClientService
            // and ExportDataService, so they hold the decorator rather than the bare DealService.
            var dealService = new CachedDealService(CacheProvider, new DealService(securityService, userContext, new DealRepository(), new DealMarketRepository(),
                new DealSpaceTypeRepository(), new DealOptionRepository(), new DealOptionObjectRepository(), new DealOptionSpaceRepository(), new DealAttachmentRepository(),
                new DealStageLocaleRepository(), new DealDeadStageInformationRepository(), new ClientRepository(), new AzureBlobStorageServiceAgent(), new RepresentativeRepository(),
                new DealRepresentativeRepository(), new FullDealRepository(), new AttachmentTypeLocaleRepository(), new MultiChangeRepository(), new ChangeRepository(),
                new DealCommentRepository(), new DealStatsRepository(), new AssetStatisticsRepository(), masterContractService, dealStageService, spaceTypeService, typeAdapter,
                eventBus, new ExecutedMasterContractRepository(), new FullSpaceRepository()), userContext);

            // From here on, every service is stored under its interface. Services created above
            // are registered by variable, so the objects injected into other services and the ones
            // Get returns are identical.
            Add<IIdentityService>(new IdentityService(_owinContext));
            Add<ISecurityService>(securityService);
            Add<IPasswordService>(passwordService);
            // Needs an "email" configuration section and an AzureWebJobsStorage connection string.
            // EmailSettings() and the parameterless EmailQueueService constructor read both while
            // this constructor runs, so if either is missing the whole Composition fails with an
            // exception.
            Add<IUserService>(new CachedUserService(CacheProvider,
                new UserService(securityService, userRepository, invitationRepository, new UserInvitationHistoryRepository(), new EmailService(EmailSettings()),
                    passwordService, new EmailQueueService(), userContext, typeAdapter, eventBus, _owinContext), userContext));
            // GetUserManager reads back the IdentityUserManager stored on the context earlier in
            // this constructor, so that Set must come first.
            Add<IRegistrationService>(new RegistrationService(securityService, userContext, invitationRepository, userRepository, brokerRepository,
                _owinContext.GetUserManager<IdentityUserManager>(), typeAdapter));
            Add<IRoleService>(new CachedRoleService(CacheProvider, new RoleService(new RoleLocaleRepository(), securityService, userContext, typeAdapter), userContext));
            Add<ILocaleService>(new CachedLocaleService(CacheProvider, new LocaleService(new LocalizedLocaleRepository(), typeAdapter, userContext), userContext));
            // SettingsService gets the cached broker service, the same instance registered as
            // IBrokerService on the next line.
            Add<ISettingsService>(new SettingsService(specialSymbolRepository, typeAdapter, userContext, brokerService, eventBus));
            Add<IBrokerService>(brokerService);
            Add<IMarketService>(new CachedMarketService(CacheProvider, new MarketService(new MarketRepository(), securityService, userContext, typeAdapter, eventBus), userContext));
            Add<ILandlordService>(new CachedLandlordService(new LandlordService(securityService, new LandlordRepository(), userContext, typeAdapter, eventBus), CacheProvider, userContext));
            Add<IDealStageService>(dealStageService);
            Add<IDealTypeService>(new CachedDealTypeService(CacheProvider, new DealTypeService(securityService, userContext, new DealTypeLocaleRepository(), typeAdapter), userContext));
            Add<IDealDeadReasonService>(new CachedDealDeadReasonService(CacheProvider, new DealDeadReasonService(securityService, userContext, new DealDeadStageReasonLocaleRepository(), typeAdapter), userContext));
            Add<IDealDeadOutcomeService>(new CachedDealDeadOutcomeService(CacheProvider, new DealDeadOutcomeService(securityService, userContext, new DealDeadStageOutcomeLocaleRepository(), typeAdapter), userContext));
            Add<ISpaceTypeService>(spaceTypeService);
            Add<IIndustryService>(industryService);
            Add<IRenewalStrategyService>(new CachedRenewalStrategyService(new RenewalStrategyService(securityService, userContext, new RenewalStrategyLocaleRepository(), typeAdapter), CacheProvider, userContext));
            Add<IStackingPlanService>(new CachedStackingPlanService(new StackingPlanService(new AssetObjectRepository(), new StackingPlanRepository(), securityService, userContext, typeAdapter),
                CacheProvider, userContext));
            // This service, like the statistics, funnel, settings, marketplace client and export
            // services, is registered bare, without a cache decorator.
            Add<ISpaceAvailabilityService>(new SpaceAvailabilityService(new SpaceAvailabilityStatsRepository(), userContext));
            Add<IRolloverService>(new CachedRolloverService(new RolloverService(userContext, securityService, new RolloverRepository(), typeAdapter), userContext, CacheProvider));
            Add<IStatisticsService>(new StatisticsService(new StatisticsRepository(), securityService, userContext, typeAdapter));
            Add<IContractCommentService>(new CachedContractCommentService(CacheProvider,
                new ContractCommentService(new ContractCommentRepository(), new MasterContractRepository(), securityService, userContext, typeAdapter, eventBus), userContext));
            Add<IClientService>(clientService);
            Add<IDealCommentService>(new CachedDealCommentService(CacheProvider,
                new DealCommentService(new DealCommentRepository(), new DealRepository(), securityService, userContext, typeAdapter, eventBus), userContext));
            Add<ISpaceService>(spaceService);
            Add<IFloorService>(floorService);
            Add<IAssetObjectService>(assetObjectService);
            Add<IAssetService>(new CachedAssetService(CacheProvider, new AssetService(securityService, userContext, typeAdapter, new AssetRepository(), new AssetObjectRepository(),
                new AssetLandlordRepository(), new FloorsRepository(), new SpaceRepository(), assetObjectService, floorService, spaceService, brokerRepository, new MarketRepository(),
                new AssetStatisticsRepository(), new DealRepository(), new ContractRepository(), new AzureBlobStorageServiceAgent(), eventBus), userContext));
            Add<IRepresentativeService>(new CachedRepresentativeService(new RepresentativeService(securityService, new ClientRepository(), new RepresentativeRepository(),
                new ContractRepository(), userContext, typeAdapter, eventBus), CacheProvider, userContext));
            Add<IDealService>(dealService);
            Add<IFunnelService>(new FunnelService(new FunnelRepository(), new AssetRepository(), securityService, userContext, typeAdapter));
            Add<IMasterContractService>(masterContractService);
            Add<IContractService>(new CachedContractService(new ContractService(securityService, new ContractRepository(), new ClientRepository(), new FullSpaceRepository(),
                new SpaceRepository(), new AssetRepository(), userContext, typeAdapter, masterContractService, new MasterContractRepository(), clientService,
                new ContractCommentRepository(), new DealRepository(), eventBus, dealService, new ExecutedMasterContractRepository(), new ExecutedContractRepository()), userContext, CacheProvider));
            Add<IMarketplaceClientService>(new MarketplaceClientService(new MarketplaceClientRepository(), new FullDealRepository(), new MultiChangeRepository(),
                new DealCommentRepository(), new RepresentativeRepository(), dealService, securityService, userContext, typeAdapter));
            // ExportDataService gets its own ExportDataEngine, which writes .xlsx through EPPlus,
            // plus the cached space type, industry and deal services built above.
            Add<IExportDataService>(new ExportDataService(securityService, userContext, new DealRepository(), new ExportDataRepository(), typeAdapter, new ExportDataEngine(),
                new FullSpaceRepository(), spaceTypeService, industryService, dealService, new ContractRepository(), new MarketplaceClientRepository()));
        }

        /// <summary>
        /// Keys of the registry. Dictionary gives no ordering guarantee, so callers should not rely
        /// on registration order.
        /// </summary>
        public IEnumerable<Type> ServiceTypes => _services.Keys;

        public T Get<T>()
        {
            // Exact-type lookup: an unregistered T throws KeyNotFoundException. The cast cannot
            // fail, because Add stores each object under its own static type.
            return (T)_services[typeof(T)];
        }

        public object Get(Type serviceType)
        {
            // Untyped form of Get<T> for callers holding a Type, such as one taken from
            // ServiceTypes; it throws KeyNotFoundException the same way.
            return _services[serviceType];
        }

        /// <summary>
        /// Makes the principal the sign-in put on the OWIN context the user of the request.
        /// </summary>
        public void UseSignedInUser()
        {
            // Call this after a sign-in through the OWIN context. Until then the request keeps the
            // unauthenticated principal set in the constructor.
            _httpContext.User = _owinContext.Authentication.User;
        }

        private void Add<T>(T service)
        {
            // Uses indexer assignment, so registering the same T twice keeps only the last
            // instance instead of throwing.
            _services[typeof(T)] = service;
        }

        private static EmailSettings EmailSettings()
        {
            // A missing "email" section makes GetSection return null and the next line throw; a
            // section of another type fails this cast.
            var section = (EmailConfigurationSettings)ConfigurationManager.GetSection("email");
            // Only the key and the sender address and name are copied into the settings handed to
            // EmailService.
            return new EmailSettings { ApiKey = section.ApiKey, From = section.From, FromName = section.FromName };
        }
    }
}
