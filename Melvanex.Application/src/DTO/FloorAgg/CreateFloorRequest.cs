/*
 * Holds the input for a new floor: a required number of up to 10 characters, a non-negative order,
 * an optional description of up to 500 characters, and optional spaces created along with it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.SpaceAgg;

namespace Melvanex.Application.DTO.FloorAgg
{
    public class CreateFloorRequest
    {
        [Required(AllowEmptyStrings = false)]
        [StringLength(10)]
        public string Number { get; set; }

        [Required]
        [Range(0, int.MaxValue)]
        public int Order { get; set; }

        [StringLength(500)]
        public string Description { get; set; }

        public IEnumerable<CreateSpaceRequest> Spaces { get; set; }
    }
}
