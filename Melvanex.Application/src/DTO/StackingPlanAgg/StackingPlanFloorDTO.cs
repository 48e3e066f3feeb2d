/*
 * One floor of a stacking plan: its id, name, order, total area and the spaces on it, with Spaces
 * created empty by the constructor.
 */
using System.Collections.Generic;

namespace Melvanex.Application.DTO.StackingPlanAgg
{
    public class StackingPlanFloorDTO
    {
        public int FloorId { get; set; }

        public string FloorName { get; set; }

        public int FloorOrder { get; set; }

        public decimal TotalFloorArea { get; set; }

        public List<StackingPlanSpaceDTO> Spaces { get; set; }

        public StackingPlanFloorDTO()
        {
            Spaces = new List<StackingPlanSpaceDTO>();
        }
    }
}
