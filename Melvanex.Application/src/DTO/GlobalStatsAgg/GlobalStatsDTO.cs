/*
 * Holds asset count and area totals together with a derived availability percentage.
 */
namespace Melvanex.Application.DTO.GlobalStatsAgg
{
    public class GlobalStatsDTO
    {
        public int AssetsCount { get; set; }

        public decimal TotalLettableArea { get; set; }

        public decimal TotalAvailableArea { get; set; }

        /// <summary>
        /// The cast truncates toward zero, so 333 available of 1000 lettable gives 33; a zero total
        /// returns 0 instead of dividing by zero.
        /// </summary>
        public int AvailabilityPercent => TotalLettableArea != 0 ? (int)(TotalAvailableArea * 100 / TotalLettableArea) : 0;
    }
}
