/*
 * Numeric value and display text of a space type.
 */
namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceTypeDTO
    {
        public int Value { get; set; }
        public string Text { get; set; }
    }
}
