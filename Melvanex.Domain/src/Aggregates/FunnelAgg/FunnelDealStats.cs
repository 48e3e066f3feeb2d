namespace Melvanex.Domain.Aggregates.FunnelAgg
{
    /// <summary>
    /// Number of deals that reached each stage of the pipeline since a date.
    /// </summary>
    public class FunnelDealStats
    {
        public int TotalInquiryCount { get; set; }

        public int TotalViewingCount { get; set; }

        public int TotalNegotiatingCount { get; set; }

        public int TotalUnderOfferCount { get; set; }

        public int TotalExecutedCount { get; set; }
    }
}
