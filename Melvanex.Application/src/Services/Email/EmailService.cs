/*
 * Sends mail through the SendGrid API client and builds localized queue messages for welcome,
 * password reset and reset confirmation mails. SendEmail is the only method here that contacts
 * SendGrid. The three builders only return an HTML EmailQueueMessage. Each builder picks a
 * LocalizedEmail by locale and fills its body template with HTML-encoded values.
 */
using System.Net;
using System.Threading.Tasks;
using Melvanex.Infrastructure;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Queues;
using SendGrid;
using SendGrid.Helpers.Mail;

namespace Melvanex.Application.Services.Email
{
    public class EmailService : IEmailService
    {
        private readonly EmailSettings _settings;
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public EmailService(EmailSettings settings)
        {
            _settings = settings;
        }

        public async Task SendEmail(string to, string subject, string body, bool isHtml)
        {
            // The client is typed dynamic, so the nested client.mail.send.post route below is
            // resolved at run time instead of being checked by the compiler.
            dynamic client = new SendGridAPIClient(_settings.ApiKey);
            SendGrid.Helpers.Mail.Email from = new SendGrid.Helpers.Mail.Email(_settings.From, _settings.FromName);
            SendGrid.Helpers.Mail.Email emailTo = new SendGrid.Helpers.Mail.Email(to);
            Content content = new Content(isHtml ? "text/html" : "text/plain", body);
            Mail mail = new Mail(from, subject, emailTo, content);
            await client.client.mail.send.post(requestBody: mail.Get());
        }

        public EmailQueueMessage SendWelcomeEmail(string to, string username, string token, int locale)
        {
            Logger.Debug($"EmailService: Sending welcome email " +
                         $"email: {to}" +
                         $"username: {username}");

            string webRootUrl = EnvSettings.WebRootUrl;

            string url = $"{webRootUrl}/registration/{token}";

            LocalizedEmail localizedEmail = Utils.EmailUtils.ComposeWelcomeEmail(locale);
            // Slot {0} takes the encoded username and {1} the encoded URL; string.Format throws
            // FormatException if the template refers to any higher slot.
            string body = string.Format(localizedEmail.BodyTemplate, WebUtility.HtmlEncode(username), WebUtility.HtmlEncode(url));

            return new EmailQueueMessage
            {
                Body = body,
                IsHtml = true,
                Subject = localizedEmail.Subject,
                To = to
            };
        }

        public EmailQueueMessage SendResetPasswordEmail(string to, string username, string token, int locale)
        {
            Logger.Debug($"EmailService: Sending reset password email " +
                         $"email: {to}" +
                         $"username: {username}");

            string webRootUrl = EnvSettings.WebRootUrl;

            webRootUrl = webRootUrl.EndsWith("/") ? $"{webRootUrl}" : $"{webRootUrl}/";

            // The address is URL-encoded so characters such as + or & in it survive the query
            // string; the token is inserted as given.
            string url = $"{webRootUrl}resetpassword?email={WebUtility.UrlEncode(to)}&token={token}";

            LocalizedEmail localizedEmail = Utils.EmailUtils.ComposeResetPasswordEmail(locale);
            // The whole URL is HTML-encoded afterwards, so its & becomes &amp; inside the HTML
            // body.
            string body = string.Format(localizedEmail.BodyTemplate, WebUtility.HtmlEncode(username), WebUtility.HtmlEncode(url));

            return new EmailQueueMessage
            {
                Body = body,
                IsHtml = true,
                Subject = localizedEmail.Subject,
                To = to
            };
        }

        public EmailQueueMessage SendConfirmationPasswordEmail(string to, string username, int locale)
        {
            Logger.Debug($"EmailService: Sending confirmation of password reset email " +
                         $"email: {to}" +
                         $"username: {username}");

            LocalizedEmail localizedEmail = Utils.EmailUtils.ComposeConfirmationPasswordEmail(locale);
            // Only the username fills slot {0}; this mail carries no link or token.
            string body = string.Format(localizedEmail.BodyTemplate, WebUtility.HtmlEncode(username));

            return new EmailQueueMessage
            {
                Body = body,
                IsHtml = true,
                Subject = localizedEmail.Subject,
                To = to
            };
        }
    }
}
