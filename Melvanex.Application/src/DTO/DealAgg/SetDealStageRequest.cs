/*
 * Carries the stage to move a deal to, as a DealStagesDTO value.
 */
namespace Melvanex.Application.DTO.DealAgg
{
    public class SetDealStageRequest
    {
        public DealStagesDTO DealStageId { get; set; }
    }
}
