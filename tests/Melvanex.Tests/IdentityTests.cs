/*
 * Drives sign-in, lockout, sign-out and permission checks through Run, which takes the credentials
 * and then a service call. Failure shows in the exit code and the "SignIn:" status line, while
 * results and exceptions are read from the printed output. "-" is passed for both credentials
 * where the test itself calls SignInAsync or ConfirmInvitation. Users are made fresh per test with
 * unique emails, so the tests do not depend on each other.
 */
using System.Linq;
using Melvanex.Application.Security;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.Domain.Aggregates.BrokerAgg;
using Xunit;
using static Melvanex.Tests.Support;

namespace Melvanex.Tests
{
    /// <summary>
    /// Sign-in, lockout, sign-out and permissions, through the example's composition.
    /// </summary>
    public class IdentityTests
    {
        [Fact]
        public void SignedInAdminGetsTheirSettings()
        {
            var result = Run(Admin, AdminPassword, "ISettingsService", "GetSettingsAsync");

            Assert.Equal(0, result.Code);
            Assert.Contains("SignIn: Success", result.Output);
            // The settings show the broker currency as its symbol.
            Assert.Contains("\"Currency\": \"€\"", result.Output);
        }

        [Fact]
        public void FiveWrongPasswordsInARowLockTheAccount()
        {
            var email = NewEmail();
            CreateConfirmedUser(email, "Secret#123");

            var wrong = Run(email, "wrong", "ISettingsService", "GetSettingsAsync");
            // Direct sign-in calls whose final flag is true. The expectations count only these
            // five toward the lockout: four Failure results, then LockedOut.
            var attempts = Enumerable.Range(0, 5).Select(i => Run("-", "-", "IIdentityService", "SignInAsync", Json(email), Json("wrong"), "false", "true").Output).ToList();
            var afterLockout = Run(email, "Secret#123", "ISettingsService", "GetSettingsAsync");

            // A failed sign-in makes Run exit with 1 and print the status.
            Assert.Equal(1, wrong.Code);
            Assert.Contains("SignIn: Failure", wrong.Output);
            Assert.All(attempts.Take(4), a => Assert.Contains("\"Failure\"", a));
            Assert.Contains("\"LockedOut\"", attempts[4]);
            Assert.Contains("SignIn: LockedOut", afterLockout.Output);
        }

        [Fact]
        public void UserOfABrokerThatIsNotActiveIsLockedOut()
        {
            int brokerId;
            using (var brokers = new BrokerRepository())
            using (var context = brokers.CreateContext())
            {
                // The broker is inserted straight through the repository in Archived state, so the
                // new user belongs to a broker that is not active.
                brokerId = brokers.Insert(new Broker { Name = "Archived " + NewEmail(), State = BrokerState.Archived }, context);
            }
            var email = NewEmail();
            Assert.Equal(0, Run(Admin, AdminPassword, "IUserService", "CreateUserAsync", Json(new { Email = email, DisplayName = "Test User", RoleId = 2, BrokerId = brokerId, LocaleId = 1 })).Code);
            // The token comes from the invitation mail taken off the queue. Confirming it is
            // expected to report NotFoundException, and the sign-in below to report LockedOut
            // rather than Failure.
            var confirmed = Run("-", "-", "IRegistrationService", "ConfirmInvitation", Json(new { Token = InvitationToken(TakeQueuedMail(email).Body), DisplayName = "Test User", Password = "Secret#123" }));

            var result = Run(email, "Secret#123", "ISettingsService", "GetSettingsAsync");

            Assert.Contains("NotFoundException", confirmed.Output);
            Assert.Equal(1, result.Code);
            Assert.Contains("SignIn: LockedOut", result.Output);
        }

        [Fact]
        public void UnknownEmailFailsToSignIn()
        {
            var result = Run(NewEmail(), "Secret#123", "ISettingsService", "GetSettingsAsync");

            Assert.Equal(1, result.Code);
            Assert.Contains("SignIn: Failure", result.Output);
        }

        [Fact]
        public void SignedInAdminIsInTheAdminRoleAndSignsOut()
        {
            // IsInRole takes the role name as a JSON string: the admin is in Admin and not in
            // Guest.
            Assert.Contains("true", Run(Admin, AdminPassword, "IIdentityService", "IsInRole", Json("Admin")).Output);
            Assert.Contains("false", Run(Admin, AdminPassword, "IIdentityService", "IsInRole", Json("Guest")).Output);
            Assert.Equal(0, Run(Admin, AdminPassword, "IIdentityService", "SignOut").Code);
        }

        [Fact]
        public void PermissionsFollowTheRole()
        {
            var email = NewEmail();
            // Role 2 user of broker 1, who may list users but not create them.
            CreateConfirmedUser(email, "Secret#123", 2, 1);
            var createUser = Json(Activities.UserAgg.CreateUser);
            var brokersManage = UIActivities.BrokersManage.Id.ToString();

            Assert.Contains("true", Run(Admin, AdminPassword, "ISecurityService", "TryCanDo", createUser).Output);
            Assert.Contains("false", Run(email, "Secret#123", "ISecurityService", "TryCanDo", createUser).Output);
            Assert.Contains("true", Run(email, "Secret#123", "ISecurityService", "TryCanDo", Json(Activities.UserAgg.ListUsers)).Output);
            // CanDo throws AppSecurityException where TryCanDo returns false; CreateUserAsync
            // raises the same exception on the service path.
            Assert.Contains("AppSecurityException", Run(email, "Secret#123", "ISecurityService", "CanDo", createUser).Output);
            Assert.Contains("AppSecurityException", Run(email, "Secret#123", "IUserService", "CreateUserAsync", Json(new { Email = NewEmail(), DisplayName = "X", RoleId = 2, BrokerId = 1, LocaleId = 1 })).Output);
            // The BrokersManage UI activity id is listed for the admin but not for the role 2
            // user.
            Assert.Contains(brokersManage, Run(Admin, AdminPassword, "ISecurityService", "GetAllowedUIActivities").Output);
            Assert.DoesNotContain(brokersManage, Run(email, "Secret#123", "ISecurityService", "GetAllowedUIActivities").Output);
        }
    }
}
