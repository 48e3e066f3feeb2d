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
using Melvanex.Application.Services.Broker;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Client;
using Melvanex.Application.Services.DealComment;
using Melvanex.Application.Services.Email;
using Melvanex.Application.Services.Locale;
using Melvanex.Application.Services.Registration;
using Melvanex.Application.Services.Role;
using Melvanex.Application.Services.Settings;
using Melvanex.Application.Services.User;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.LocaleAgg;
using Melvanex.DataAccess.Repositories.RoleAgg;
using Melvanex.DataAccess.Repositories.SpecialSymbolAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.DataAccess.Repositories.UserInvitationAgg;
using Melvanex.DataAccess.Repositories.UserInvitationHistoryAgg;
using Melvanex.DataAccess.ServiceAgents;
using Melvanex.Infrastructure.Cache.Base;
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

        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly IOwinContext _owinContext = new OwinContext();
        private readonly HttpContext _httpContext;

        public Composition()
        {
            _httpContext = new HttpContext(new HttpRequest(string.Empty, "http://localhost/", string.Empty), new HttpResponse(TextWriter.Null))
            {
                User = new ClaimsPrincipal(new ClaimsIdentity())
            };

            var userRepository = new UserRepository();
            var brokerRepository = new BrokerRepository();
            var specialSymbolRepository = new SpecialSymbolRepository();
            var invitationRepository = new UserInvitationRepository();
            _owinContext.Set<IUserRepository>(userRepository);
            _owinContext.Set<IBrokerRepository>(brokerRepository);
            _owinContext.Set<IRoleRepository>(new RoleRepository());
            _owinContext.Set(IdentityUserManager.Create(new IdentityFactoryOptions<IdentityUserManager> { DataProtectionProvider = new DpapiDataProtectionProvider("Melvanex") }, _owinContext));
            _owinContext.Set(IdentitySignInManager.Create(new IdentityFactoryOptions<IdentitySignInManager>(), _owinContext));
            _owinContext.Set(IdentityRoleManager.Create(new IdentityFactoryOptions<IdentityRoleManager>(), _owinContext));

            var userContext = new UserContext(userRepository, brokerRepository, _httpContext);
            var eventBus = new EventBus(new CacheService(CacheProvider), new ChangeTrackingService());
            var typeAdapter = new FastMapperTypeAdapter();
            var securityService = new SecurityService(_owinContext, userContext, userRepository, brokerRepository);
            var passwordService = new PasswordService();
            var brokerService = new CachedBrokerService(new BrokerService(securityService, brokerRepository, specialSymbolRepository, new AzureBlobStorageServiceAgent(), typeAdapter, eventBus), CacheProvider, userContext);

            Add<IIdentityService>(new IdentityService(_owinContext));
            Add<ISecurityService>(securityService);
            Add<IPasswordService>(passwordService);
            Add<IUserService>(new CachedUserService(CacheProvider,
                new UserService(securityService, userRepository, invitationRepository, new UserInvitationHistoryRepository(), new EmailService(EmailSettings()),
                    passwordService, new EmailQueueService(), userContext, typeAdapter, eventBus, _owinContext), userContext));
            Add<IRegistrationService>(new RegistrationService(securityService, userContext, invitationRepository, userRepository, brokerRepository,
                _owinContext.GetUserManager<IdentityUserManager>(), typeAdapter));
            Add<IRoleService>(new CachedRoleService(CacheProvider, new RoleService(new RoleLocaleRepository(), securityService, userContext, typeAdapter), userContext));
            Add<ILocaleService>(new CachedLocaleService(CacheProvider, new LocaleService(new LocalizedLocaleRepository(), typeAdapter, userContext), userContext));
            Add<ISettingsService>(new SettingsService(specialSymbolRepository, typeAdapter, userContext, brokerService, eventBus));
            Add<IClientService>(new CachedClientService(new ClientService(securityService, new ClientRepository(), userContext, typeAdapter, eventBus), CacheProvider, userContext));
            Add<IDealCommentService>(new CachedDealCommentService(CacheProvider,
                new DealCommentService(new DealCommentRepository(), new DealRepository(), securityService, userContext, typeAdapter, eventBus), userContext));
        }

        public IEnumerable<Type> ServiceTypes => _services.Keys;

        public T Get<T>()
        {
            return (T)_services[typeof(T)];
        }

        public object Get(Type serviceType)
        {
            return _services[serviceType];
        }

        /// <summary>
        /// Makes the principal the sign-in put on the OWIN context the user of the request.
        /// </summary>
        public void UseSignedInUser()
        {
            _httpContext.User = _owinContext.Authentication.User;
        }

        private void Add<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        private static EmailSettings EmailSettings()
        {
            var section = (EmailConfigurationSettings)ConfigurationManager.GetSection("email");
            return new EmailSettings { ApiKey = section.ApiKey, From = section.From, FromName = section.FromName };
        }
    }
}
