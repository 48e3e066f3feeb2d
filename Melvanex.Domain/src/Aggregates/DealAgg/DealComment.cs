using System;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A comment a user wrote on a deal.
    /// </summary>
    public class DealComment
    {
        public int Id { get; set; }

        public int DealId { get; set; }

        public int UserId { get; set; }

        public string Body { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
