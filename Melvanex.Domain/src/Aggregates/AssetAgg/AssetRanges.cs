namespace Melvanex.Domain.Aggregates.AssetAgg
{
    /// <summary>
    /// Lowest and highest area and prices over the spaces of one asset.
    /// </summary>
    public class AssetRanges
    {
        public decimal MinRentableArea { get; set; }

        public decimal MaxRentableArea { get; set; }

        public decimal? MinAskingPrice { get; set; }

        public decimal? MaxAskingPrice { get; set; }

        public decimal MinInplacePrice { get; set; }

        public decimal MaxInplacePrice { get; set; }
    }
}
