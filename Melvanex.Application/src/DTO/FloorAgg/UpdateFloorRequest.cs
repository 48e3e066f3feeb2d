/*
 * Applies the same limits as CreateFloorRequest to number, order and description, but takes no
 * spaces; an Order of 0 is accepted.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.FloorAgg
{
    public class UpdateFloorRequest
    {
        [Required(AllowEmptyStrings = false)]
        [StringLength(10)]
        public string Number { get; set; }

        [Required]
        [Range(0, int.MaxValue)]
        public int Order { get; set; }

        [StringLength(500)]
        public string Description { get; set; }
    }
}
