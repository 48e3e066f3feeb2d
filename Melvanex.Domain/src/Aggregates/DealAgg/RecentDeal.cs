using System;
using System.Collections.Generic;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A recently changed deal: its client and the latest edit from the journal.
    /// </summary>
    public class RecentDeal
    {
        public int Id { get; set; }

        public string ClientName { get; set; }

        public Guid CorrelationId { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public DateTime Timestamp { get; set; }

        public IList<Modification> Modifications { get; set; }
    }
}
