/*
 * Splits dead deals two ways, by outcome and by reason, each group being a StatsItem of count and
 * area with relative shares.
 */
namespace Melvanex.Domain.Aggregates.StatisticsAgg
{
    /// <summary>
    /// Dead deals by outcome and by reason.
    /// </summary>
    public class DeadDealsGlobalStats
    {
        /// <summary>
        /// A plain count of dead deals, held apart from the StatsItem groups.
        /// </summary>
        public int TotalDealsCount { get; set; }

        public StatsItem OutcomeCompletingSpace { get; set; }

        public StatsItem OutcomeRequirement { get; set; }

        public StatsItem OutcomeTenant { get; set; }

        public StatsItem OutcomeOther { get; set; }

        public StatsItem ReasonLocation { get; set; }

        public StatsItem ReasonPrice { get; set; }

        public StatsItem ReasonSpaceQuality { get; set; }

        public StatsItem ReasonOther { get; set; }
    }
}
