/*
 * Holds an area figure for each deal stage and a total, each wrapped in its own stage-stats
 * object.
 */
namespace Melvanex.Application.DTO.DealAgg
{
    public class DealsStageStatsDTO
    {
        public decimal Area { get; set; }
    }

    public class DealsStagesStatsDTO
    {
        public DealsStageStatsDTO Total { get; set; }
        public DealsStageStatsDTO Inquiry { get; set; }
        public DealsStageStatsDTO Viewing { get; set; }
        public DealsStageStatsDTO Negotiating { get; set; }
        public DealsStageStatsDTO UnderOffer { get; set; }
        public DealsStageStatsDTO Executed { get; set; }
    }
}
