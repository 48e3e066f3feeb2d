/*
 * Holds aggregated area figures with their percentages and a Count. Nothing here derives one value
 * from another, so whoever fills it sets each field.
 */
namespace Melvanex.Application.DTO.AssetAgg
{
    public class AssetExtendedStatisticsDTO
    {
        public decimal TotalRentableArea { get; set; }
        public decimal Occupancy { get; set; }
        public decimal OccupancyPercent { get; set; }
        public decimal Vacancy { get; set; }
        public decimal VacancyPercent { get; set; }
        public decimal Availability { get; set; }
        public decimal AvailabilityPercent { get; set; }
        public int Count { get; set; }
    }
}
