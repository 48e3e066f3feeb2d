/*
 * Carries the edited fields of an asset object. Unlike the create request it has an Id and no
 * floors. Name is required and at most 50 characters.
 */
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.AssetObjectAgg
{
    public class UpdateAssetObjectRequest
    {
        public int Id { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        public bool IsDisplayOnStackingPlan { get; set; }

        public int AssetId { get; set; }

        public int BrokerId { get; set; }

        public UpdateLocationDTO Location { get; set; } = new UpdateLocationDTO();
    }
}
