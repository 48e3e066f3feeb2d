/*
 * Deal stages numbered Inquiry 1 to Executed 4, then UnderOffer 6, with no member for 5.
 */
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public enum DealStagesDTO
    {
        Inquiry = 1,
        Viewing = 2,
        Negotiating = 3,
        Executed = 4,
        UnderOffer = 6,
    }
}
