/*
 * Holds area and count totals for one category, each with a relative value beside it.
 */
namespace Melvanex.Application.DTO.GlobalStatsAgg
{
    public class StatsItemDTO
    {
        public decimal TotalArea { get; set; }

        public int TotalCount { get; set; }

        public decimal RelativeCount { get; set; }

        public decimal RelativeArea { get; set; }
    }
}
