using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Deal
{
    /// <summary>
    /// A user attached a document of the given type to a deal.
    /// </summary>
    public class DealAttachmentAddedEvent : IEvent
    {
        public DealAttachmentAddedEvent(int dealId, int userId, int attachmentTypeId, string fileName)
        {
            DealId = dealId;
            UserId = userId;
            AttachmentTypeId = attachmentTypeId;
            FileName = fileName;
        }

        public int DealId { get; }

        public int UserId { get; }

        public int AttachmentTypeId { get; }

        public string FileName { get; }
    }
}
