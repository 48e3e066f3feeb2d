/*
 * Holds an asset count with committed and in-place percentages stored as decimals.
 */
namespace Melvanex.Application.DTO.GlobalStatsAgg
{
    public class TenantsGlobalStatsDTO
    {
        public int AssetsCount { get; set; }

        public decimal CommitedPercent { get; set; }
        public decimal InPlacePercent { get; set; }
    }
}
