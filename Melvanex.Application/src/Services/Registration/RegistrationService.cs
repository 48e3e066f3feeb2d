/*
 * Handles the invitation side of user registration: looking up a pending invitation by its token
 * and completing it. Both paths load the active invitation, then its user. They refuse the token
 * if the user is missing or still locked out, or belongs to a broker that is missing or locked.
 * GetByToken returns the invited user mapped to a RegistrationDTO. ConfirmInvitation sets the
 * password and profile fields through the identity user manager and stamps the invitation as
 * accepted only after that save succeeds.
 */
using System;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.RegistrationAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.Application.Identity.Managers;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.DataAccess.Repositories.UserInvitationAgg;
using Melvanex.Domain.Aggregates.UserInvitationAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Registration
{
    public class RegistrationService : IRegistrationService
    {
        #region Variables, Properties

        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly IUserInvitationRepository _invitationRepository;
        private readonly IUserRepository _userRepository;
        private readonly IBrokerRepository _brokerRepository;
        private readonly ITypeAdapter _typeAdapter;
        /// <summary>
        /// Used both to hash the new password and to save the changed user.
        /// </summary>
        private readonly IdentityUserManager _userManager;
        #endregion

        #region Ctor

        public RegistrationService(ISecurityService securityService, IUserContext<int> userContext, 
            IUserInvitationRepository invitationRepository,
            IUserRepository userRepository, IBrokerRepository brokerRepository, IdentityUserManager userManager,
            ITypeAdapter typeAdapter)
        {
            _securityService = securityService;
            _userContext = userContext;
            _invitationRepository = invitationRepository;
            _userRepository = userRepository;
            _brokerRepository = brokerRepository;
            _typeAdapter = typeAdapter;
            _userManager = userManager;
        }

        #endregion

        #region GetByToken

        public async Task<RegistrationDTO> GetByToken(string token)
        {
            Logger.Debug("RegistrationService: Getting registration by token");

            // Only an active invitation matches; an unknown or inactive token ends in a
            // NotFoundException naming the token.
            var userInvitation = await _invitationRepository.GetActiveByToken(token);
            if (userInvitation == null)
                throw new NotFoundException($"Unable to find registration Token {token}");

            var user = await _userRepository.FindByIdAsync(userInvitation.UserId);
            // A null LockoutEndDateUtc makes the lifted comparison false, so a user with no
            // lockout date passes. A user whose lockout ends later than now is rejected as if the
            // token did not exist.
            if (user == null || user.LockoutEndDateUtc > DateTime.UtcNow)
                throw new NotFoundException($"Unable to find registration Token {token}");
            // Users without a broker skip this check; for those with one, a missing or locked
            // broker also blocks the token.
            if (user.BrokerId.HasValue)
            {
                var broker = await _brokerRepository.FindByIdAsync(user.BrokerId.Value);
                if (broker == null || broker.IsLocked())
                    throw new NotFoundException($"Unable to find broker with id {user.BrokerId}");
            }

            // Maps the user reached through the invitation's User property; the user loaded above
            // serves only for the checks.
            return _typeAdapter.Create<Domain.Aggregates.UserAgg.User, RegistrationDTO>(userInvitation.User);
        }

        #endregion

        #region ConfirmInvitation

        public async Task<bool> ConfirmInvitation(ConfirmInvitationRequest request)
        {
            Logger.Debug("RegistrationService: Confirming registration" + request);
            // Looks the invitation up through an active-by-token specification with an id sort,
            // instead of GetActiveByToken.
            var userInvitation = await _invitationRepository.FindSingleAsync(
                UserInvitationSpecifications.ActiveByToken(request.Token),
                UserInvitationSpecifications.Sorted.ById(true));
            if (userInvitation == null)
                throw new NotFoundException($"Unable to find registration Token {request.Token}");

            var user = await _userRepository.FindByIdAsync(userInvitation.UserId);
            // Same lockout and broker rules as GetByToken, so a token that fails there also fails here.
            if (user == null || user.LockoutEndDateUtc > DateTime.UtcNow)
                throw new NotFoundException($"Unable to find registration Token {request.Token}");
            if (user.BrokerId.HasValue)
            {
                var broker = await _brokerRepository.FindByIdAsync(user.BrokerId.Value);
                if (broker == null || broker.IsLocked())
                    throw new NotFoundException($"Unable to find broker with id {user.BrokerId}");
            }

            // The invitation update is given this context; the user is saved through the user
            // manager instead.
            using (var context = _userRepository.CreateContext())
            {
                // The plain password is hashed by the identity hasher, and only the hash is stored
                // on the user.
                var passwordHash = _userManager.PasswordHasher.HashPassword(request.Password);
                user.PasswordHash = passwordHash;
                user.DisplayName = request.DisplayName;
                user.EmailConfirmed = true;
                user.MobilePhone = request.MobilePhone;

                // On failure the errors are joined one per line into an AppException. The method
                // then leaves before the invitation is touched, so AcceptedAt stays unset.
                var result = await _userManager.UpdateAsync(user);

                if (!result.Succeeded)
                    throw new AppException(
                        string.Join(Environment.NewLine, result.Errors));

                // Reached only after the user save succeeded; the invitation is then saved within
                // the context created above.
                userInvitation.AcceptedAt = DateTime.UtcNow;
                await _invitationRepository.UpdateAsync(userInvitation, context);
            }
            // Every path that does not throw returns true; failures surface as exceptions, not as
            // false.
            return true;
        }

        #endregion
    }
}
