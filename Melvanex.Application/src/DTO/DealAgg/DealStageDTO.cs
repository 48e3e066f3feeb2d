/*
 * Pairs a deal stage id with its display name.
 */
namespace Melvanex.Application.DTO.DealAgg
{
    public class DealStageDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
