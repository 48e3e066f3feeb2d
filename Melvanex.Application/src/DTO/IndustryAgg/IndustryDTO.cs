/*
 * Identifier and display text for one industry, as used in lists.
 */
namespace Melvanex.Application.DTO.IndustryAgg
{
    public class IndustryDTO
    {
        public int Id { get; set; }
        public string Display { get; set; }
    }
}
