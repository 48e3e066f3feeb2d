/*
 * Serializes mail messages to JSON and adds them to a storage queue named "email", one queue
 * message per mail.
 */
using System.Configuration;
using Melvanex.Infrastructure.Logging.Base;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Newtonsoft.Json;

namespace Melvanex.Infrastructure.Queues
{
    /// <summary>
    /// Email queue on the Azure Storage account named by AzureWebJobsStorage.
    /// </summary>
    public class EmailQueueService : IEmailQueueService
    {
        public const string EmailQueueName = "email";

        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly CloudQueue _queue;

        /// <summary>
        /// Reads the connection string at construction, so a missing AzureWebJobsStorage entry
        /// throws here.
        /// </summary>
        public EmailQueueService()
            : this(ConfigurationManager.ConnectionStrings["AzureWebJobsStorage"].ConnectionString)
        {
        }

        public EmailQueueService(string connectionString)
        {
            // Parse throws on a malformed connection string; getting the queue reference makes no
            // network call.
            _queue = CloudStorageAccount.Parse(connectionString).CreateCloudQueueClient().GetQueueReference(EmailQueueName);
        }

        public void EnsureQueuesCreated()
        {
            // Must have run once for the account before EnqueueEmail, because AddMessage fails
            // when the queue does not exist.
            _queue.CreateIfNotExists();
        }

        public void EnqueueEmail(EmailQueueMessage message)
        {
            Logger.Debug($"EmailQueueService: enqueue email to {message.To}");
            _queue.AddMessage(new CloudQueueMessage(JsonConvert.SerializeObject(message)));
        }
    }
}
