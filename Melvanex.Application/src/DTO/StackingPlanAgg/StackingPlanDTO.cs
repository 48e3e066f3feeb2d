/*
 * Stacking plan for one asset object, as a list of floors; the constructor starts Floors empty so
 * callers can add without a null check.
 */
using System.Collections.Generic;

namespace Melvanex.Application.DTO.StackingPlanAgg
{
    public class StackingPlanDTO
    {
        public int AssetObjectId { get; set; }

        public List<StackingPlanFloorDTO> Floors { get; set; }

        public StackingPlanDTO()
        {
            Floors = new List<StackingPlanFloorDTO>();
        }
    }
}
