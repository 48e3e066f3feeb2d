namespace Melvanex.Domain.Aggregates.GlobalStatsAgg
{
    /// <summary>
    /// Number of assets and their lettable and available area.
    /// </summary>
    public class GlobalStats
    {
        public int AssetsCount { get; set; }

        public decimal TotalLettableArea { get; set; }

        public decimal TotalAvailableArea { get; set; }
    }
}
