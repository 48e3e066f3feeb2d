/*
 * Holds minimum and maximum bounds for rentable area and prices. Only the asking price bounds are
 * nullable and may be absent.
 */
namespace Melvanex.Application.DTO.AssetAgg
{
    public class AssetRangesDTO
    {
        public decimal MinRentableArea { get; set; }
        public decimal MaxRentableArea { get; set; }
        public decimal? MinAskingPrice { get; set; }
        public decimal? MaxAskingPrice { get; set; }
        public decimal MinInplacePrice { get; set; }
        public decimal MaxInplacePrice { get; set; }
    }
}
