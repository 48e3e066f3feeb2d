/*
 * Manages application users: creating accounts with a welcome invitation, reading, searching and
 * updating them, and running the password change and reset flows. Every caller-scoped method first
 * asks the security service to check the activity, then limits non-administrators to users of
 * their own broker. Writes that touch several tables share one repository context and unit of
 * work, and outgoing emails are queued only after that unit is saved. Changes are announced on the
 * event bus, and password work goes through the ASP.NET Identity user manager taken from the OWIN
 * context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.UserAgg;
using Melvanex.Application.DTO.UserInvitationHistoryAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Identity.Managers;
using Melvanex.Application.Security;
using UserActivities = Melvanex.Application.Security.Activities.UserAgg;
using Melvanex.Application.Services.Email;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.DataAccess.Repositories.UserInvitationAgg;
using Melvanex.DataAccess.Repositories.UserInvitationHistoryAgg;
using Melvanex.Domain.Aggregates.UserAgg;
using Melvanex.Domain.Aggregates.UserInvitationAgg;
using Melvanex.Domain.Aggregates.UserInvitationHistoryAgg;
using Melvanex.Domain.Events.User;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;
using Melvanex.Infrastructure.Queues;

namespace Melvanex.Application.Services.User
{
    using User = Melvanex.Domain.Aggregates.UserAgg.User;

    public class UserService : IUserService
    {
        /// <summary>
        /// One logger shared by all instances, because it is static.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        private readonly IUserRepository _userRepository;
        private readonly IUserInvitationRepository _userInvitationRepository;
        private readonly IUserInvitationHistoryRepository _userInvitationHistoryRepository;
        private readonly IEmailService _emailService;
        private readonly IPasswordService _passwordService;
        private readonly IEmailQueueService _emailQueueService;
        /// <summary>
        /// Describes the current caller. Its Role and BrokerId decide which users that caller may
        /// see or change.
        /// </summary>
        private readonly IUserContext<int> _userContext;
        private readonly IdentityUserManager _userManager;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        public UserService(ISecurityService securityService, IUserRepository userRepository,
                           IUserInvitationRepository userInvitationRepository, IUserInvitationHistoryRepository userInvitationHistoryRepository, IEmailService emailService, 
                           IPasswordService passwordService, IEmailQueueService emailQueueService, IUserContext<int> userContext,
                           ITypeAdapter typeAdapter, IEventBus eventBus,
                           IOwinContext owinContext)
        {
            _securityService = securityService;
            _userRepository = userRepository;
            _emailService = emailService;
            _passwordService = passwordService;
            _emailQueueService = emailQueueService;
            _userContext = userContext;
            // The Identity user manager is read from the request's OWIN context rather than
            // injected, so a service must be built where an OWIN context exists.
            _userManager = owinContext.GetUserManager<IdentityUserManager>();
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
            _userInvitationRepository = userInvitationRepository;
            _userInvitationHistoryRepository = userInvitationHistoryRepository;

            // Runs on every construction, so the email queues are set up before any method tries
            // to enqueue.
            _emailQueueService.EnsureQueuesCreated();
        }

        public async Task<UserDTO> CreateUserAsync(CreateUserRequest request)
        {
            Logger.Debug($"UserService: Creating new user {request}");
            _securityService.CanDo(UserActivities.CreateUser);
            // Administrators belong to no broker, so any broker sent with an administrator role is
            // dropped before mapping.
            if (request.RoleId == (int)RoleDTO.Administrator) request.BrokerId = null;

            var existingUser = await _userManager.FindByEmailAsync(request.Email);

            // The duplicate check is against the user manager's store. Creating a second account
            // with the same email is refused before anything is written.
            if (existingUser != null)
                throw new BadRequestException($"User with the same email ({request.Email}) already exists");

            var user = _typeAdapter.Create<CreateUserRequest, User>(request);
            // A new user starts Active, which ApplyUserState turns into unlocked.
            ApplyUserState(UserStateDTO.Active, user);

            // The invitation and its history row are written through this shared context and
            // commit together when SaveChanges runs.
            using (var context = _userRepository.CreateContext())
            using (var scope = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
            {
                var result = await _userManager.CreateAsync(user);

                if (!result.Succeeded)
                    throw new AppException(result.Errors.Aggregate((i, j) => i + Environment.NewLine + j));

                // The user is read back by email to get its stored Id, which the invitation row
                // needs.
                var newUser = await _userRepository.FindByEmailAsync(user.Email);
                var invitationToken = _passwordService.GenerateToken();
                var invitation = new UserInvitation
                {
                    Token = invitationToken, SentAt = DateTime.UtcNow, UserId = newUser.Id
                };

                invitation.Id = await _userInvitationRepository.InsertAsync(invitation, context);

                // The email is only built here. It is queued after SaveChanges, so if the save
                // throws, no welcome mail goes out.
                var email = _emailService.SendWelcomeEmail(user.Email, user.DisplayName, invitationToken, user.LocaleId);

                // Records the first send of this invitation. ResendInvitationAsync adds one more
                // row per resend.
                var userInvitationHistoryItem = new UserInvitationHistoryItem
                {
                    InvitationId = invitation.Id,
                    TimeStamp = DateTime.UtcNow
                };

                await _userInvitationHistoryRepository.InsertAsync(userInvitationHistoryItem,
                    context);

                scope.SaveChanges();

                _emailQueueService.EnqueueEmail(email);

                // Published only after the commit, carrying the Id read back from the repository.
                _eventBus.Publish(new UserCreatedEvent(newUser.Id));
            }

            // Maps the in-memory user that was passed to CreateAsync, not the copy read back.
            return _typeAdapter.Create<User, UserDTO>(user);
        }


        public async Task<IEnumerable<UserDTO>> GetUsersAsync(int? brokerId)
        {
            Logger.Debug("UserService: Getting all users async");
            _securityService.CanDo(UserActivities.ListUsers);
            // Employees and brokers are held to their own broker. A null brokerId defaults to
            // theirs, and a different brokerId is rejected. Other roles pass brokerId through
            // unchanged.
            if (_userContext.Role == (int) RoleDTO.Employee ||
                _userContext.Role == (int) RoleDTO.Broker)
            {
                if (brokerId == null)
                    brokerId = _userContext.BrokerId;
                else if (_userContext.BrokerId != brokerId)
                    throw new AppSecurityException();
            }

            var users = await _userRepository.FindAsync(UserSpecifications.ByBrokerId(brokerId));
            return users.Select(elem => _typeAdapter.Create<User, UserDTO>(elem));
        }

        public async Task<UserDTO> GetUserAsync(int id)
        {
            Logger.Debug($"UserService: Getting User Id {id} async");
            _securityService.CanDo(UserActivities.ViewUser);
            var user = await _userRepository.FindByIdAsync(id);

            // For non-administrators, a user of another broker gets the same NotFoundException as
            // a missing id.
            if (user == null || (_userContext.Role != (int) RoleDTO.Administrator && user.BrokerId != _userContext.BrokerId))
                throw new NotFoundException($"Unable to find user Id {id}");

            return _typeAdapter.Create<User, UserDTO>(user);
        }

        public async Task<UserDTO> UpdateUserAsync(UpdateUserRequest request)
        {
            Logger.Debug($"UserService: Updating user async {request}");
            _securityService.CanDo(UserActivities.EditUser);

            var user = await _userRepository.FindByIdAsync(request.Id);

            if (user == null || (_userContext.Role != (int) RoleDTO.Administrator && user.BrokerId != _userContext.BrokerId))
                throw new NotFoundException($"Unable to find user Id {request.Id}");

            // The email cannot be edited. The comparison ignores case, so changing only the letter
            // case of the address is allowed.
            if (!string.Equals(user.Email, request.Email, StringComparison.InvariantCultureIgnoreCase))
                throw new BadRequestException("Email change is forbidden");

            // Same rule as in CreateUserAsync. It runs before the comparison below, so an
            // administrator request compares against a null broker.
            if (request.RoleId == (int)RoleDTO.Administrator) request.BrokerId = null;

            if (_userContext.Role == (int) RoleDTO.Administrator)
            {
                // The comparison uses the stored values, so it must run before Update copies the
                // request onto the user. Example: role unchanged but broker 3 becomes 5, so the
                // invalidation timestamp is set.
                if (!(request.RoleId == user.RoleId && request.BrokerId == user.BrokerId))
                    SetInvalidationTokenTimestamp(user);

                // Only administrators get the full mapping and state change.
                _typeAdapter.Update<UpdateUserRequest, User>(request, user);
                ApplyUserState(request.State, user);
            }
            else
            {
                // Non-administrators can change only the locale. Every other field in the request
                // is ignored.
                user.LocaleId = request.LocaleId;
            }

            // This is a single write, so it uses a context without an explicit unit of work.
            using (var context = _userRepository.CreateContext())
            {
                await _userRepository.UpdateAsync(user, context);
            }

            Logger.LogInfo($"UserService: Updated user {request.Id}");

            _eventBus.Publish(new UserChangedEvent(user.Id));

            return _typeAdapter.Create<User, UserDTO>(user);
        }

        public async Task ChangePassword(ChangePasswordRequest request)
        {
            Logger.Debug($"UserService: Changing user's password async {request}");
            // Only the activity permission is checked here. The target user is taken from
            // request.UserId, with no broker scoping.
            _securityService.CanDo(UserActivities.ChangePassword);
            var user = await _userRepository.FindByIdAsync(request.UserId);

            if (user == null)
                throw new NotFoundException($"Unable to find user Id {request.UserId}");

            // Unconfirmed accounts cannot set a password this way. They are expected to finish the
            // invitation first.
            if (user.EmailConfirmed == false)
                throw new BadRequestException("User email must be confirmed in order to change password");

            // The new password is hashed with the manager's hasher and stored through UpdateAsync.
            // No old password is asked for or checked.
            var passwordHash = _userManager.PasswordHasher.HashPassword(request.NewPassword);
            user.PasswordHash = passwordHash;

            var result = await _userManager.UpdateAsync(user);

            if (!result.Succeeded)
                throw new AppException(result.Errors.Aggregate((i, j) => i + Environment.NewLine + j));
        }

        public async Task SendResetPasswordLinkAsync(SendResetPasswordRequest request)
        {
            Logger.Debug($"UserService: Send link to reset password async {request}");
            // Unlike the caller-scoped methods, this flow makes no CanDo call and works only from
            // the email given.
            var user = await _userRepository.FindByEmailAsync(request.Email);

            if (user == null)
                throw new NotFoundException($"Unable to find user with email {request.Email}");

            if (user.EmailConfirmed == false)
                throw new BadRequestException("User email must be confirmed in order to reset password");

            var resetToken = await _userManager.GeneratePasswordResetTokenAsync(user.Id);
            // The token is URL-encoded because it is sent as part of a link.
            var urlResetToken = HttpUtility.UrlEncode(resetToken);
            var email = _emailService.SendResetPasswordEmail(user.Email, user.DisplayName, urlResetToken,
                user.LocaleId);

            _emailQueueService.EnqueueEmail(email);
        }

        public async Task CheckResetPasswordTokenAsync(CheckResetPasswordTokenRequest request)
        {
            Logger.Debug($"UserService: Check user's password token async {request}");
            var user = await _userRepository.FindByEmailAsync(request.Email);

            if (user == null)
                throw new NotFoundException($"Unable to find user with email {request.Email}");

            // "ResetPassword" is the purpose Identity uses when it generates password reset
            // tokens, so tokens from SendResetPasswordLinkAsync verify here. Replacing spaces with
            // "+" undoes a plus sign that was decoded as a space on its way back from the link.
            var isValidToken =
                await _userManager.VerifyUserTokenAsync(user.Id, "ResetPassword",
                    request.Token.Replace(" ", "+"));

            if (!isValidToken)
                throw new AppException("Token is not valid");
        }

        public async Task ResetPasswordAsync(ResetPasswordRequest request)
        {
            Logger.Debug($"UserService: Reset user's password async {request}");
            var user = await _userRepository.FindByEmailAsync(request.Email);

            if (user == null)
                throw new NotFoundException($"Unable to find user with email {request.Email}");

            // Same space-to-plus repair as in CheckResetPasswordTokenAsync. The manager checks the
            // token and sets the new password in one call.
            var resetPasswordResult =
                await _userManager.ResetPasswordAsync(user.Id, request.Token.Replace(" ", "+"), request.NewPassword);
            
            if (!resetPasswordResult.Succeeded)
                throw new AppException(resetPasswordResult.Errors.Aggregate((i, j) => i + Environment.NewLine + j));
            
            // The confirmation mail is built and queued only when the reset succeeded.
            var email = _emailService.SendConfirmationPasswordEmail(user.Email, user.DisplayName,user.LocaleId);

            _emailQueueService.EnqueueEmail(email);
        }

        public async Task<IEnumerable<UserDTO>> SearchUsers(string name, int? brokerId = null)
        {
            Logger.Debug("UserService: Search users by display name async");

            _securityService.CanDo(UserActivities.ListUsers);
            // The broker scoping matches GetUsersAsync: own broker by default, and a security
            // exception for any other broker.
            if (_userContext.Role == (int) RoleDTO.Employee ||
                _userContext.Role == (int) RoleDTO.Broker)
            {
                if (brokerId == null)
                    brokerId = _userContext.BrokerId;
                else if (_userContext.BrokerId != brokerId)
                    throw new AppSecurityException();
            }

            var users = await _userRepository.FindAsync(UserSpecifications.ByDisplayName(name, brokerId));
            return users.Select(elem => _typeAdapter.Create<User, UserDTO>(elem));
        }

        public async Task<UserInvitationHistoryItemDTO> ResendInvitationAsync(int userId)
        {
            Logger.Debug($"UserService: Send invitation to user {userId}");
            _securityService.CanDo(UserActivities.SendUserInvitation);

            var user = await _userRepository.FindByIdAsync(userId);

            if (user == null)
                throw new NotFoundException($"User with Id = {userId} not found");

            // Invitations are resent only while the email is unconfirmed.
            if (user.EmailConfirmed)
                throw new BadRequestException($"User with Id = {userId} has confirmed email");

            // Takes the newest active invitation, sorted by descending Id. Its existing token is
            // sent again, not a new one.
            var invitation = await _userInvitationRepository.FindSingleAsync(
                UserInvitationSpecifications.ActiveByUserId(userId),
                UserInvitationSpecifications.Sorted.ById(descending: true));


            if (invitation == null)
                throw new NotFoundException($"Active invitation for user with Id = {userId} not found");

            var userInvitationHistoryItem = new UserInvitationHistoryItem
            {
                InvitationId = invitation.Id,
                TimeStamp = DateTime.UtcNow
            };

            using (var context = _userRepository.CreateContext())
            using (var scope = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
            {
                var email = _emailService.SendWelcomeEmail(user.Email, user.DisplayName,
                    invitation.Token, user.LocaleId);

                // The history row gets its Id from the insert. SentAt is then copied from the
                // row's timestamp so that the invitation and its history agree exactly.
                userInvitationHistoryItem.Id =
                    await _userInvitationHistoryRepository.InsertAsync(userInvitationHistoryItem, context);
                invitation.SentAt = userInvitationHistoryItem.TimeStamp;

                await _userInvitationRepository.UpdateAsync(invitation, context);
                scope.SaveChanges();

                _emailQueueService.EnqueueEmail(email);
            }

            // The history row is read back after the commit, so the result reflects what was
            // stored rather than the local object.
            var item = await _userInvitationHistoryRepository.FindByIdAsync(userInvitationHistoryItem.Id);

            return _typeAdapter.Create<UserInvitationHistoryItem, UserInvitationHistoryItemDTO>(item);
        }

        public async Task<UserInvitationHistoryDTO> GetInvitationsAsync(int userId)
        {
            Logger.Debug($"UserService: Get invitations for user {userId}");
            _securityService.CanDo(UserActivities.GetUserInvitations);

            var user = await _userRepository.FindByIdAsync(userId);

            if (user == null)
                throw new NotFoundException($"User with Id = {userId} not found");

            // Unlike ResendInvitationAsync, this uses ByUserId, so the latest invitation is taken
            // whether or not it is still active.
            var invitation = await _userInvitationRepository.FindSingleAsync(
                UserInvitationSpecifications.ByUserId(userId),
                UserInvitationSpecifications.Sorted.ById(descending: true));


            if (invitation == null)
                throw new NotFoundException($"Invitation for user with Id = {userId} not found");

            // History is returned only for that latest invitation, newest first. Rows of older
            // invitations are not included.
            var historyItems = await _userInvitationHistoryRepository.FindAsync(
                UserInvitationHistorySpecifications.ByInvitationsId(invitation.Id),
                UserInvitationHistorySpecifications.Sorted.ByDate(descending: true));

            return new UserInvitationHistoryDTO
            {
                UserId = userId, Items = _typeAdapter.Create<IEnumerable<UserInvitationHistoryItem>, IEnumerable<UserInvitationHistoryItemDTO>>(historyItems)
            };
        }

        /// <summary>
        /// Only Archived locks the account. Any other state, including Active, unlocks it.
        /// </summary>
        private static void ApplyUserState(UserStateDTO state, User user)
        {
            user.SetLocked(state == UserStateDTO.Archived);
        }


        /// <summary>
        /// Stamped in UTC whenever an administrator changes a user's role or broker.
        /// </summary>
        private static void SetInvalidationTokenTimestamp(User user)
        {
            user.InvalidateTokenTimestamp = DateTime.UtcNow;
        }
    }
}
