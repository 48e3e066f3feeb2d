/*
 * Splits dead deals into StatsItemDTO figures by four outcomes and, separately, by four reasons;
 * each group ends with an Other bucket, and the total deal count sits alongside.
 */
namespace Melvanex.Application.DTO.GlobalStatsAgg
{
    public class DeadDealsGlobalStatsDTO
    {
        public StatsItemDTO OutcomeCompletingSpace { get; set; }
        public StatsItemDTO OutcomeRequirement { get; set; }
        public StatsItemDTO OutcomeTenant { get; set; }
        public StatsItemDTO OutcomeOther { get; set; }

        public StatsItemDTO ReasonLocation { get; set; }
        public StatsItemDTO ReasonPrice { get; set; }
        public StatsItemDTO ReasonSpaceQuality { get; set; }
        public StatsItemDTO ReasonOther { get; set; }

        public int TotalDealsCount { get; set; }
    }
}
