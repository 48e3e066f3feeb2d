/*
 * Pairs a dead-stage reason id with its display name.
 */
namespace Melvanex.Application.DTO.DealAgg
{
    public class DealDeadStageReasonDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
