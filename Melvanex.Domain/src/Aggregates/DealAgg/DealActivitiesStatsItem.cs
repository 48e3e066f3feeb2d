using System;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// Number of deals that entered each active stage on one day.
    /// </summary>
    public class DealActivitiesStatsItem
    {
        public DateTime Date { get; set; }

        public int Inquiries { get; set; }

        public int Viewing { get; set; }

        public int Negotiating { get; set; }

        public int UnderOffer { get; set; }
    }
}
