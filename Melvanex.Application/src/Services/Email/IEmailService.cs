using System.Threading.Tasks;
using Melvanex.Infrastructure.Queues;

namespace Melvanex.Application.Services.Email
{
    /// <summary>
    /// Represents email service.
    /// </summary>
    public interface IEmailService
    {
        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="to">Email recipient.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        /// <param name="isHtml">Is email body html?</param>
        Task SendEmail(string to, string subject, string body, bool isHtml);

        /// <summary>
        /// Sends welcome email letter to the specified user.
        /// </summary>
        /// <param name="to">Email recipient.</param>
        /// <param name="username">Username.</param>
        /// <param name="token">Registration token.</param>
        /// <param name="locale">Locale.</param>
        EmailQueueMessage SendWelcomeEmail(string to, string username, string token, int locale);

        /// <summary>
        /// Sends reset password email link to user.
        /// </summary>
        /// <param name="to">Email recipient.</param>
        /// <param name="username">User name.</param>
        /// <param name="token">Reset password token.</param>
        /// <param name="locale">Locale.</param>
        EmailQueueMessage SendResetPasswordEmail(string to, string username, string token, int locale);

        /// <summary>
        /// Sends confirmation password email link to user.
        /// </summary>
        /// <param name="to">Email recipient.</param>
        /// <param name="username">Username.</param>
        /// <param name="locale">Locale.</param>
        EmailQueueMessage SendConfirmationPasswordEmail(string to, string username, int locale);
    }
}
