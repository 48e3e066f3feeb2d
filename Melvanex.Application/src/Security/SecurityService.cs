/*
 * Decides whether the current caller may perform an Activity, reading the role, user and broker
 * from the user context and set membership from Activities. TryCanDo returns false when no role is
 * set or the user is locked, and for User and AssetManager also when their broker is locked. CanDo
 * wraps TryCanDo and throws AppSecurityException instead of returning false. The generic overloads
 * also limit non-admin roles to targets whose BrokerId equals the caller's broker Id.
 * GetAllowedUIActivities returns the UIActivities set for the same role, and a role outside Admin,
 * User and AssetManager throws AppException rather than returning false.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Melvanex.Application.Context;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Identity.Managers;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.Domain.Aggregates;
using Melvanex.Domain.Aggregates.RoleAgg;
using Microsoft.AspNet.Identity.Owin;

namespace Melvanex.Application.Security {
    public class SecurityService : ISecurityService {
        private readonly IUserContext<int> _userContext;
        private readonly IUserRepository _userRepository;
        private readonly IBrokerRepository _brokerRepository;

        protected readonly IdentityUserManager UserManager;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IdentitySignInManager _signInManager;

        public SecurityService(IOwinContext owinContext, IUserContext<int> userContext, IUserRepository userRepository, IBrokerRepository brokerRepository) {
            _userContext = userContext;
            _userRepository = userRepository;
            _brokerRepository = brokerRepository;
            UserManager = owinContext.Get<IdentityUserManager>();
            _signInManager = owinContext.Get<IdentitySignInManager>();
            _authenticationManager = owinContext.Authentication;
        }

        public void CanDo(Activity activity) {
            if (!TryCanDo(activity)) {
                throw new AppSecurityException();
            }
        }

        public void CanDo<T>(Activity activity, T target) where T : class, IBrokerSpecific
        {
            if (!TryCanDo(activity, target)) {
                throw new AppSecurityException();
            }
        }

        public bool TryCanDo(Activity activity) {
            // This check runs before the switch, so a missing role or a locked user is refused
            // every activity, whatever the sets contain.
            if (!_userContext.Role.HasValue || _userContext.User.IsLocked()) {
                return false;
            }
            // The role value is cast to Roles, and any value without a matching case reaches
            // default and throws.
            switch ((Roles)_userContext.Role.Value) {
                case Roles.Admin:
                    // Admins skip the broker lock check and only need the activity to be in
                    // AdminSet.
                    return Activities.AdminSet.Contains(activity);
                case Roles.User:
                    if (_userContext.Broker.IsLocked()) {
                        return false;
                    }
                    return Activities.UserSet.Contains(activity);
                case Roles.AssetManager:
                    if (_userContext.Broker.IsLocked()) {
                        return false;
                    }
                    return Activities.AssetManagerSet.Contains(activity);
                default:
                    throw new AppException("Not supported user role");
            }
        }

        public bool TryCanDo<T>(Activity activity, T target) where T : class, IBrokerSpecific
        {
            if (!_userContext.Role.HasValue || _userContext.User.IsLocked()) {
                return false;
            }
            switch ((Roles)_userContext.Role.Value) {
                case Roles.Admin:
                    // Admins are not tied to a broker, so the target's BrokerId is not read.
                    return Activities.AdminSet.Contains(activity);
                case Roles.User:
                    // The && chain returns false for a null Broker before IsLocked or Id is
                    // reached. Example: with broker Id 7, target.BrokerId 7 and the activity in
                    // UserSet, the result is true. With target.BrokerId 8 it is false, even though
                    // the activity itself is allowed.
                    return _userContext.Broker != null && !_userContext.Broker.IsLocked() && target.BrokerId == _userContext.Broker.Id && Activities.UserSet.Contains(activity);
                case Roles.AssetManager:
                    return _userContext.Broker != null && !_userContext.Broker.IsLocked() && target.BrokerId == _userContext.Broker.Id && Activities.AssetManagerSet.Contains(activity);
                default:
                    throw new AppException("Not supported user role");
            }
        }

        public IEnumerable<UIActivity> GetAllowedUIActivities() {
            if (!_userContext.Role.HasValue || _userContext.User.IsLocked()) {
                // A missing role or a locked user gets an empty sequence rather than an exception.
                return Enumerable.Empty<UIActivity>();
            }
            switch ((Roles)_userContext.Role.Value) {
                case Roles.Admin:
                    return UIActivities.AdminSet;
                case Roles.User:
                    return UIActivities.UserSet;
                case Roles.AssetManager:
                    return UIActivities.AssetManagerSet;
                default:
                    throw new AppException("Not supported user role");
            }
        }
    }
}
