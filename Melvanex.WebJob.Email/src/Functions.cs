/*
 * Sends an email for each message that arrives on the "email" storage queue. The WebJobs host
 * turns each queue message into an EmailQueueMessage and calls ProcessQueueMessage. That method
 * logs the recipient, subject and body, then builds a new email service from the "email"
 * configuration section and awaits the send. No state is kept between messages, because
 * configuration is read again and a fresh service is created for every call.
 */
using Microsoft.Azure.WebJobs;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using Melvanex.Application.Services.Email;
using Melvanex.Infrastructure.Queues;

namespace Melvanex.WebJob.Email
{
    public class Functions
    {
        /// <summary>
        /// This function gets triggered/executed when a new message is written on the Storage
        /// Queue - we simply email the message contents
        /// </summary>
        public static async Task ProcessQueueMessage(
            [QueueTrigger("email")] EmailQueueMessage message,
            TextWriter log)
        {
            log.WriteLine(
                 "To: " + message.To + " " +
                 "Subject: " + message.Subject + " " +
                 "Body: " + message.Body
            );

            await InitializeEmailService().SendEmail(message.To, message.Subject, message.Body, message.IsHtml);
        }

        private static IEmailService InitializeEmailService()
        {
            // If the "email" section is missing, GetSection returns null and reading ApiKey below
            // throws. A section of another type makes this cast throw instead.
            var emailConfigSettings = (EmailConfigurationSettings)ConfigurationManager.GetSection("email");
            EmailSettings emailSettings = new EmailSettings()
            {
                ApiKey = emailConfigSettings.ApiKey,
                From = emailConfigSettings.From,
                FromName = emailConfigSettings.FromName
            };

            return new EmailService(emailSettings);
        }
    }
}
