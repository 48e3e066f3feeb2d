using System;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.Domain.Aggregates.UserInvitationAgg
{
    /// <summary>
    /// An invitation mailed to a new user; it stays active until AcceptedAt is set.
    /// </summary>
    public class UserInvitation
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public string Token { get; set; }

        public DateTime SentAt { get; set; }

        public DateTime? AcceptedAt { get; set; }

        public User User { get; set; }
    }
}
