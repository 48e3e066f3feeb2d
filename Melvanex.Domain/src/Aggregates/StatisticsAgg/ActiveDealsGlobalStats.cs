namespace Melvanex.Domain.Aggregates.StatisticsAgg
{
    /// <summary>
    /// Active deals by stage and by kind (new lease or renewal), with the total.
    /// </summary>
    public class ActiveDealsGlobalStats
    {
        public StatsItem Inquiry { get; set; }

        public StatsItem Viewing { get; set; }

        public StatsItem Negotiation { get; set; }

        public StatsItem UnderOffer { get; set; }

        public StatsItem NewDeals { get; set; }

        public StatsItem RenewalDeals { get; set; }

        public StatsItem Total { get; set; }
    }
}
