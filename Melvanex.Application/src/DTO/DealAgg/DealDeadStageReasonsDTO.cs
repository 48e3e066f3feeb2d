/*
 * Reasons a deal died, numbered 1 to 4, with Other last.
 */
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public enum DealDeadStageReasonsDTO
    {
        Location = 1,
        Price = 2,
        SpaceQuality = 3,
        Other = 4
    }
}
