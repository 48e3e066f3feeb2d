/*
 * Pairs a deal type id with its display name.
 */
namespace Melvanex.Application.DTO.DealAgg
{
    public class DealTypeDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
