namespace Melvanex.Domain.Aggregates.StatisticsAgg
{
    /// <summary>
    /// Count and area of one group of deals, absolute and as a share of all deals counted.
    /// </summary>
    public class StatsItem
    {
        public decimal TotalArea { get; set; }

        public int TotalCount { get; set; }

        public decimal RelativeCount { get; set; }

        public decimal RelativeArea { get; set; }
    }
}
