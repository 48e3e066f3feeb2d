/*
 * Area and count figures for spaces, with whole-number percentages derived from them. Each
 * percentage divides its area by TotalRentableArea, and a zero total gives 0 instead of dividing
 * by zero.
 */
namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceStatisticDTO
    {
        public decimal TotalRentableArea { get; set; }
        public decimal Vacancy { get; set; }
        public decimal Availability { get; set; }
        public decimal Occupancy { get; set; }

        /// <summary>
        /// Multiplying by 100 before dividing, then casting, truncates: 333 of 1000 gives 33.
        /// Nothing caps the result, so an area above the total gives over 100.
        /// </summary>
        public int AvailabilityPercent
        {
            get
            {
                return TotalRentableArea != decimal.Zero ? (int)((Availability * 100) / TotalRentableArea) : 0;
            }
        }

        public int OccupancyPercent
        {
            get
            {
                return TotalRentableArea != decimal.Zero ? (int)((Occupancy * 100) / TotalRentableArea) : 0;
            }
        }
        public int VacancyPercent
        {
            get
            {
                return TotalRentableArea != decimal.Zero ? (int)((Vacancy * 100) / TotalRentableArea) : 0;
            }
        }

        public int AssetNumber { get; set; }
        public int SpaceNumber { get; set; }

        public int? DaysVacancy { get; set; }
        public int? DaysAvailable { get; set; }
        public decimal AskingRent { get; set; }
    }
}
