namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// Area asked for by the active deals in each stage.
    /// </summary>
    public class DealsStagesStats
    {
        public DealsStageStats Inquiry { get; set; }

        public DealsStageStats Viewing { get; set; }

        public DealsStageStats Negotiating { get; set; }

        public DealsStageStats UnderOffer { get; set; }

        public DealsStageStats Executed { get; set; }
    }

    /// <summary>
    /// Totals of one stage in <see cref="DealsStagesStats"/>.
    /// </summary>
    public class DealsStageStats
    {
        public decimal Area { get; set; }
    }
}
