/*
 * Plain totals for space areas: overall, vacant, occupied, areas expiring within set horizons, and
 * an item count.
 */
namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceStatsDTO
    {
        public decimal TotalSpacesArea { get; set; }
        public decimal TotalVacantSpacesArea { get; set; }
        public decimal TotalOccupiedSpacesArea { get; set; }


        public decimal ExpiresInOneMonthArea { get; set; }
        public decimal ExpiresInThreeMonthArea { get; set; }
        public decimal ExpiresInSixMonthArea { get; set; }
        public decimal ExpiresInOneYearArea { get; set; }

        public int TotalItemsCount { get; set; }
    }
}
