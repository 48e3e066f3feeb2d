/*
 * One page of space search rows with the lowest and highest floor among them.
 */
using System.Collections.Generic;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceSearchResponse
    {
        public int MinFloor { get; set; }
        public int MaxFloor { get; set; }
        public IEnumerable<SpaceSearchItemDTO> Items { get; set; }
    }
}
