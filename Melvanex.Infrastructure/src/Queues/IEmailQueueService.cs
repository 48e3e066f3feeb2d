namespace Melvanex.Infrastructure.Queues
{
    /// <summary>
    /// Puts mails on the queue that the email WebJob reads.
    /// </summary>
    public interface IEmailQueueService
    {
        void EnsureQueuesCreated();

        void EnqueueEmail(EmailQueueMessage message);
    }
}
