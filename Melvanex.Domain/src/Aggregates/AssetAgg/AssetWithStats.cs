namespace Melvanex.Domain.Aggregates.AssetAgg
{
    /// <summary>
    /// An asset loaded together with its area statistics.
    /// </summary>
    public class AssetWithStats : Asset
    {
        public decimal TotalRentableArea { get; set; }

        public decimal Occupancy { get; set; }
    }
}
