/*
 * Carries data for creating an asset object with its location and floors. Name is required and at
 * most 50 characters.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.FloorAgg;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.AssetObjectAgg
{
    public class CreateAssetObjectRequest
    {
        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        public bool IsDisplayOnStackingPlan { get; set; }

        public int AssetId { get; set; }

        public int BrokerId { get; set; }

        public UpdateLocationDTO Location { get; set; } = new UpdateLocationDTO();

        /// <summary>
        /// Has no default, so it is null when no floors are sent.
        /// </summary>
        public IEnumerable<CreateFloorRequest> Floors { get; set; }
    }
}
