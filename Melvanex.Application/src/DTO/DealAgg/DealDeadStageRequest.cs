/*
 * Carries the deal id, outcome, reason and notes used to mark a deal dead. Outcome and reason are
 * typed as DealDeadStageOutcomesDTO and DealDeadStageReasonsDTO rather than as plain ints.
 */
using Melvanex.Domain.Aggregates.DealAgg;
using FastMapper;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealDeadStageRequest
    {
        public int DealId { get; set; }
        public DealDeadStageOutcomesDTO OutcomeId { get; set; }
        public DealDeadStageReasonsDTO ReasonId { get; set; }
        public string Notes { get; set; }
    }
}
