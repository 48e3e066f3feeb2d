namespace Melvanex.Domain.Aggregates.AssetAgg
{
    /// <summary>
    /// Area totals of one asset, or of all assets of a broker: rentable, occupied, vacant and
    /// available area, and the number of assets counted.
    /// </summary>
    public class AssetExtendedStatistics
    {
        public decimal TotalRentableArea { get; set; }

        public decimal Occupancy { get; set; }

        public decimal Vacancy { get; set; }

        public decimal Availability { get; set; }

        public int Count { get; set; }
    }
}
