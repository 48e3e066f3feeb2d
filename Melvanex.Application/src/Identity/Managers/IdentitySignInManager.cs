using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.Domain.Aggregates.UserAgg;
using Melvanex.Application.Exceptions;

namespace Melvanex.Application.Identity.Managers
{
    public class IdentitySignInManager : SignInManager<User, int>
    {
        private readonly IBrokerRepository _brokerRepository;
        private readonly IUserRepository _userRepository;

        public IdentitySignInManager(IdentityUserManager userManager, IAuthenticationManager authenticationManager, IBrokerRepository brokerRepository, IUserRepository userRepository)
                : base(userManager, authenticationManager)
        {
            _brokerRepository = brokerRepository;
            _userRepository = userRepository;
        }

        /// <summary>
        /// The type string must match the cookie authentication type set up in the OWIN startup, or
        /// the issued identity will not be accepted.
        /// </summary>
        public override Task<ClaimsIdentity> CreateUserIdentityAsync(User user)
        {
            return user.GenerateUserIdentityAsync(UserManager, "ApplicationCookie");
        }

        public static IdentitySignInManager Create(IdentityFactoryOptions<IdentitySignInManager> options, IOwinContext context)
        {
            // Every dependency comes from the current OWIN context, so the user manager and both
            // repositories must already be registered there.
            return new IdentitySignInManager(context.GetUserManager<IdentityUserManager>(), context.Authentication, context.Get<IBrokerRepository>(), context.Get<IUserRepository>());
        }

        /// <summary>
        /// used to check if the Broker related to the user name  being logged in has been Billed 
        /// </summary>
        public override async Task<SignInStatus> PasswordSignInAsync(string userName, string password, bool isPersistent, bool shouldLockout)
        {
            // The broker check runs before the password is verified. A user under a broker that is
            // not active is reported as LockedOut whatever the password, and no failed attempt is
            // counted.
            if (await IsBrokerLockedAsync(userName))
                return SignInStatus.LockedOut;
            return await base.PasswordSignInAsync(userName, password, isPersistent, shouldLockout);
        }

        /// <summary>
        /// used to check if broker should be blocked aufter Billing has been delayed.
        /// </summary>
        public async Task<bool> IsBrokerLockedAsync(string email)
        {
            // The sign-in user name is looked up as an email, so this check assumes user names are
            // email addresses. An unknown name is not locked here, so the sign-in reports a failure.
            var user = await _userRepository.FindByEmailAsync(email);
            if (user == null)
            {
                return false;
            }
            // A user with no broker is never locked by this check.
            if (!user.BrokerId.HasValue)
            {
                return false;
            }
            var broker = await _brokerRepository.FindByIdAsync(user.BrokerId.Value);
            if (broker == null)
            {
                throw new NotFoundException($"Unable to find broker Id {user.BrokerId}");
            }
            // Every broker state other than Active blocks sign-in.
            return broker.State != Domain.Aggregates.BrokerAgg.BrokerState.Active;
        }
    }
}
