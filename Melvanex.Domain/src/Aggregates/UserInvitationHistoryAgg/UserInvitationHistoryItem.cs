using System;

namespace Melvanex.Domain.Aggregates.UserInvitationHistoryAgg
{
    /// <summary>
    /// One sending of an invitation mail.
    /// </summary>
    public class UserInvitationHistoryItem
    {
        public int Id { get; set; }

        public int InvitationId { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
