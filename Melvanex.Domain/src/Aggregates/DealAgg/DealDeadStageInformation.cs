using System;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// Why a deal died: outcome, reason and notes, with their localized names and who recorded
    /// them when.
    /// </summary>
    public class DealDeadStageInformation
    {
        public int Id { get; set; }

        public int DealId { get; set; }

        public int OutcomeId { get; set; }

        public string Outcome { get; set; }

        public int ReasonId { get; set; }

        public string Reason { get; set; }

        public string Notes { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
