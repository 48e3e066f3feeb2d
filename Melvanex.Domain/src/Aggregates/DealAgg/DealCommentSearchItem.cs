using System;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A deal comment as listed, with the name of the user who wrote it. UserName, Timestamp and
    /// Content present it as a deal's last update.
    /// </summary>
    public class DealCommentSearchItem
    {
        public int Id { get; set; }

        public int DealId { get; set; }

        public int UserId { get; set; }

        public string Username { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Text { get; set; }

        public string UserName => Username;

        public DateTime Timestamp => CreatedAt;

        public string Content => Text;
    }
}
