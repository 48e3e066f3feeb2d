/*
 * Builds the user manager for each OWIN context. It wraps a UserStore over the context's
 * IUserRepository and uses a validator that accepts non-alphanumeric user names but rejects
 * duplicate emails. It locks accounts after repeated password failures and, when data protection
 * is available, adds a token provider whose lifespan comes from configuration.
 */
using System;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Melvanex.Application.Identity.Stores;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.Application.Identity.Managers
{
    public class IdentityUserManager : UserManager<User, int>
    {
       public IdentityUserManager(IUserStore<User, int> store)
        : base(store)
        {
            // Non-alphanumeric names must pass so that names containing '@' and '.' validate.
            // Creating or updating a user whose email is already held by another user fails
            // validation.
            UserValidator = new UserValidator<User, int>(this)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = true
            };
        }

        public static IdentityUserManager Create(IdentityFactoryOptions<IdentityUserManager> options, IOwinContext context)
        {
            var manager = new IdentityUserManager(new UserStore(context.Get<IUserRepository>()))
            {
                // Five failed attempts in a row lock an account for five minutes, and new users
                // start with lockout enabled.
                UserLockoutEnabledByDefault = true,
                DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5),
                MaxFailedAccessAttemptsBeforeLockout = 5
            };
            var dataProtectionProvider = options.DataProtectionProvider;
            // Without a data protection provider no UserTokenProvider is set, so token-based
            // operations are not available.
            if (dataProtectionProvider != null)
            {
                int tokenLifespan;
                // The TokenLifespan setting is read as whole hours. A missing or unparsable value
                // falls back to 72, and a setting of "24" gives tokens valid for one day.
                if (!Int32.TryParse(Infrastructure.EnvSettings.GetConfigSettingStr("TokenLifespan"), out tokenLifespan))
                    tokenLifespan = 72; // hours
                // Tokens only validate against a protector created with the same purpose string,
                // so changing that string invalidates tokens already issued.
                manager.UserTokenProvider = 
                    new DataProtectorTokenProvider<User, int>(dataProtectionProvider.Create("ASP.NET Identity for Tower 360"))
                        {
                            TokenLifespan = TimeSpan.FromHours(tokenLifespan)
                        };
            }
            return manager;
        }
    }
}
