namespace Melvanex.Infrastructure.Queues
{
    /// <summary>
    /// One mail waiting on the email queue.
    /// </summary>
    public class EmailQueueMessage
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsHtml { get; set; }
    }
}
