/*
 * Adds the floor's spaces to FloorDTO. Spaces starts as an empty sequence under either
 * constructor, so it is non-null unless it is set to null.
 */
using System.Collections.Generic;
using System.Linq;
using Melvanex.Application.DTO.SpaceAgg;

namespace Melvanex.Application.DTO.FloorAgg
{
    public class FullFloorDTO : FloorDTO
    {
        public FullFloorDTO() { }

        /// <summary>
        /// Copies all seven base properties one by one; a property added to FloorDTO must also be
        /// added here, or copies will lose it.
        /// </summary>
        public FullFloorDTO(FloorDTO floor)
        {
            Id = floor.Id;
            Number = floor.Number;
            Order = floor.Order;
            Description = floor.Description;
            AssetId = floor.AssetId;
            AssetObjectId = floor.AssetObjectId;
            BrokerId = floor.BrokerId;
        }

        public IEnumerable<SpaceDTO> Spaces { get; set; } = Enumerable.Empty<SpaceDTO>();
    }
}
