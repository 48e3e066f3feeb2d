/*
 * Invitation history for a user: a list of entries, each with its own id, the invitation id and a
 * time stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvanex.Application.DTO.UserInvitationHistoryAgg
{
    public class UserInvitationHistoryDTO
    {
        public int UserId { get; set; }
        /// <summary>
        /// Starts as an empty sequence, so a user with no entries enumerates to nothing rather than
        /// null.
        /// </summary>
        public IEnumerable<UserInvitationHistoryItemDTO> Items { get; set; } = Enumerable.Empty<UserInvitationHistoryItemDTO>();
    }

    public class UserInvitationHistoryItemDTO
    {
        public int Id { get; set; }
        public int InvitationId { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
