/*
 * Outcomes of a dead deal, numbered 1 to 4, with Other last.
 */
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public enum DealDeadStageOutcomesDTO
    {
        TenantMoved = 1,
        RequirementWentAway = 2,
        TenantInPLace = 3,
        Other = 4,
    }
}
