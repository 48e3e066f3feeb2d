/*
 * End-to-end tests of user, registration, password, role and locale services, run through the
 * example program. Each test makes fresh addresses with NewEmail, calls a service method by
 * interface and method name through Run, and checks output text, exit codes, queued mail or
 * pickup-folder mail. Passing "-" as both credentials runs a call without signing in, and "+" in
 * the argument list separates several calls made in one run under one sign-in.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static Melvanex.Tests.Support;

namespace Melvanex.Tests
{
    /// <summary>
    /// Users, invitations, registration, passwords and lookups, through the example.
    /// </summary>
    public class UserTests
    {
        [Fact]
        public void NewUserGetsTheWelcomeMailThroughTheWebJobAndRegistersWithItsToken()
        {
            var email = NewEmail();
            string mail;
            // The web job is started before the user is created so it can deliver the invitation
            // to the pickup folder, and it is killed once the mail arrives.
            using (var webJob = StartWebJob())
            {
                Assert.Equal(0, Run(Admin, AdminPassword, "IUserService", "CreateUserAsync", Json(new { Email = email, DisplayName = "New User", RoleId = 2, BrokerId = 1, LocaleId = 1 })).Code);
                // Matching the "To: " header picks this user's mail out of files left by earlier
                // tests.
                mail = WaitForMail("To: " + email);
                webJob.Kill();
            }
            var token = InvitationToken(mail);
            var confirm = Json(new { Token = token, DisplayName = "Registered", Password = "Secret#123" });

            Assert.Contains("Welcome to Tower 360", mail);
            Assert.Contains(email, Run("-", "-", "IRegistrationService", "GetByToken", Json(token)).Output);
            // The first confirmation succeeds; repeating it, or looking up the token afterwards,
            // must give NotFoundException, so a token works only once.
            Assert.Contains("true", Run("-", "-", "IRegistrationService", "ConfirmInvitation", confirm).Output);
            Assert.Contains("NotFoundException", Run("-", "-", "IRegistrationService", "ConfirmInvitation", confirm).Output);
            Assert.Contains("NotFoundException", Run("-", "-", "IRegistrationService", "GetByToken", Json(token)).Output);
            Assert.Contains("SignIn: Success", Run(email, "Secret#123", "ISettingsService", "GetSettingsAsync").Output);
        }

        [Fact]
        public void AdminListsGetsUpdatesAndSearchesUsers()
        {
            var email = NewEmail();
            var id = CreateConfirmedUser(email, "Secret#123");
            // Json writes no spaces, so this text contains "RoleId":1 exactly as the later Replace
            // calls expect.
            var update = Json(new { Id = id, Email = email, DisplayName = "Renamed " + id, RoleId = 1, LocaleId = 2, State = "Active" });

            Assert.Contains(email, Run(Admin, AdminPassword, "IUserService", "GetUsersAsync", "null").Output);
            Assert.Contains(email, Run(Admin, AdminPassword, "IUserService", "GetUserAsync", id.ToString()).Output);
            Assert.Contains("Renamed " + id, Run(Admin, AdminPassword, "IUserService", "UpdateUserAsync", update).Output);
            Assert.Contains(email, Run(Admin, AdminPassword, "IUserService", "SearchUsers", Json("Renamed " + id)).Output);
            // The same update with a different email must be refused.
            Assert.Contains("BadRequestException", Run(Admin, AdminPassword, "IUserService", "UpdateUserAsync", update.Replace(email, NewEmail())).Output);

            var broker = NewEmail();
            var own = CreateConfirmedUser(broker, "Secret#123", 2, 1);
            // Signed in as the broker user, one run updates its own account asking for Archived
            // state and then reads the first user; the test expects the state to stay Active and
            // the read to give NotFoundException.
            var self = Run(broker, "Secret#123", "IUserService", "UpdateUserAsync", Json(new { Id = own, Email = broker, DisplayName = "Own", RoleId = 2, BrokerId = 1, LocaleId = 2, State = "Archived" }),
                "+", "IUserService", "GetUserAsync", id.ToString()).Output;
            Assert.Contains("\"State\": \"Active\"", self);
            Assert.Contains("NotFoundException", self);
            // A market created by the first user supplies the Id for the GetAsync read in both
            // passes below.
            var market = (string)Result(Run(email, "Secret#123", "IMarketService", "CreateAsync", Json(new { Name = email })))["Id"];
            // Eight reads separated by "+"; GetLocalizedDealStage takes two arguments.
            var reads = new[] { "IDealStageService", "GetLocalizedDealStages", "+", "IDealStageService", "GetLocalizedDealStage", "2", "1", "+", "IDealTypeService", "GetLocalizedDealTypes",
                "+", "IDealDeadOutcomeService", "GetLocalizedDealDeadStageOutcomes", "+", "IDealDeadReasonService", "GetLocalizedDealDeadStageReasons",
                "+", "ISpaceTypeService", "GetLocalizedSpaceTypesAsync", "+", "IRenewalStrategyService", "GetLocalizedRenewalStrategies", "+", "IMarketService", "GetAsync", market };
            // One run does the reads, changes the user's own role to 3 with broker 1, then does
            // the same reads again; the "+" after the update joins the second pass.
            var demoted = Run(new[] { email, "Secret#123" }.Concat(reads).Concat(new[] { "+", "IUserService", "UpdateUserAsync", update.Replace("\"RoleId\":1", "\"RoleId\":3,\"BrokerId\":1"), "+" }).Concat(reads).ToArray());
            // 14 is the seven deal, space-type and renewal reads counted in both passes.
            Assert.Equal(14, Regex.Matches(demoted.Log, "Getting (all|localized) (deal|space|renewal)").Count);
            Assert.Contains("AppSecurityException", demoted.Output);
        }

        [Fact]
        public void ChangedAndResetPasswordsSignIn()
        {
            var email = "a+" + NewEmail();
            var id = CreateConfirmedUser(email, "Secret#123");

            Run(Admin, AdminPassword, "IUserService", "ChangePassword", Json(new { UserId = id, NewPassword = "Changed#123", ConfirmPassword = "Changed#123" }));
            Assert.Contains("SignIn: Success", Run(email, "Changed#123", "ISettingsService", "GetSettingsAsync").Output);

            Assert.Equal(0, Run("-", "-", "IUserService", "SendResetPasswordLinkAsync", Json(new { Email = email })).Code);
            // The link is cut from the HTML body at the first quote or '<', and entities are
            // decoded.
            var link = WebUtility.HtmlDecode(Regex.Match(TakeQueuedMail(email).Body, "resetpassword\\?[^'\"<]+").Value);
            // Everything after "token=" (6 characters) is taken as the token, so the code expects
            // it to be the link's last parameter.
            var token = Uri.UnescapeDataString(link.Substring(link.IndexOf("token=") + 6));
            var check = Json(new { Email = email, Token = token });
            Assert.Equal(email, WebUtility.UrlDecode(Regex.Match(link, "email=([^&]*)").Groups[1].Value));

            Assert.Equal(0, Run("-", "-", "IUserService", "CheckResetPasswordTokenAsync", check).Code);
            Assert.Equal(0, Run("-", "-", "IUserService", "ResetPasswordAsync", Json(new { Email = email, Token = token, NewPassword = "Reset#123", ConfirmPassword = "Reset#123" })).Code);
            Assert.Contains("Your password has been successfully changed!", TakeQueuedMail(email).Body);
            Assert.Contains("SignIn: Success", Run(email, "Reset#123", "ISettingsService", "GetSettingsAsync").Output);
            // The check that passed before the reset now fails, so the reset token is used up.
            Assert.Contains("AppException: Token is not valid", Run("-", "-", "IUserService", "CheckResetPasswordTokenAsync", check).Output);
        }

        [Fact]
        public void ResentInvitationIsRecordedInTheHistory()
        {
            var email = NewEmail();
            var created = Run(Admin, AdminPassword, "IUserService", "CreateUserAsync", Json(new { Email = email, DisplayName = "Invited", RoleId = 1, LocaleId = 2 }));
            var id = (int)JObject.Parse(created.Output.Substring(created.Output.IndexOf('{')))["Id"];

            Assert.Equal(0, Run(Admin, AdminPassword, "IUserService", "ResendInvitationAsync", id.ToString()).Code);
            var history = Run(Admin, AdminPassword, "IUserService", "GetInvitationsAsync", id.ToString()).Output;

            // Two invitation records: the one made at creation and the resend.
            Assert.Equal(2, ((JArray)JObject.Parse(history.Substring(history.IndexOf('{')))["Items"]).Count);
            // The subject is checked in German, matching LocaleId 2.
            Assert.Contains("Willkommen bei Tower 360", TakeQueuedMail(email).Subject);
        }

        [Fact]
        public void UnknownUserAndTakenEmailGiveTheServicesErrors()
        {
            // int.MaxValue serves as an id no user has.
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IUserService", "GetUserAsync", int.MaxValue.ToString()).Output);
            // The admin's own address is already taken.
            Assert.Contains("BadRequestException", Run(Admin, AdminPassword, "IUserService", "CreateUserAsync", Json(new { Email = Admin, DisplayName = "Twice", RoleId = 1, LocaleId = 1 })).Output);
            Assert.Contains("NotFoundException", Run("-", "-", "IUserService", "SendResetPasswordLinkAsync", Json(new { Email = NewEmail() })).Output);
            Assert.Contains("NotFoundException", Run("-", "-", "IRegistrationService", "GetByToken", Json("0000")).Output);
        }

        [Fact]
        public void RolesLocalesAndGeneratedPasswordsAreServed()
        {
            Assert.Contains("Administrator", Run(Admin, AdminPassword, "IRoleService", "GetLocalizedRolesAsync").Output);
            Assert.Contains("\"Id\": 3", Run(Admin, AdminPassword, "IRoleService", "GetLocalizedRoleAsync", "3").Output);
            Assert.Contains("\"Id\": 2", Run(Admin, AdminPassword, "ILocaleService", "GetLocalesAsync").Output);
            // The generated token has the same 32-hex shape that InvitationToken parses.
            Assert.Matches("\"[0-9A-F]{32}\"", Run("-", "-", "IPasswordService", "GenerateToken").Output);
            // The argument 12 gives a quoted string of exactly 12 characters.
            Assert.Matches("^\"[^\"]{12}\"", Run("-", "-", "IPasswordService", "Generate", "12").Output.Trim());
        }
    }
}
