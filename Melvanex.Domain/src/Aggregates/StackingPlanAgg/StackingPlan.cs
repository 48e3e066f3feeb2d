using System;
using System.Collections.Generic;
using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Domain.Aggregates.StackingPlanAgg
{
    /// <summary>
    /// The floors of a building with the spaces on each and who leases them.
    /// </summary>
    public class StackingPlan
    {
        public int AssetObjectId { get; set; }

        public List<StackingPlanFloor> Floors { get; set; }
    }

    /// <summary>
    /// One floor of a <see cref="StackingPlan"/>.
    /// </summary>
    public class StackingPlanFloor
    {
        public int FloorId { get; set; }

        public string FloorName { get; set; }

        public int FloorOrder { get; set; }

        public decimal TotalFloorArea { get; set; }

        public List<StackingPlanSpace> Spaces { get; set; }
    }

    /// <summary>
    /// One space of a <see cref="StackingPlanFloor"/> with its current lease, if any.
    /// </summary>
    public class StackingPlanSpace
    {
        public int SpaceId { get; set; }

        public string SpaceNumber { get; set; }

        public int SpaceType { get; set; }

        public decimal SpaceArea { get; set; }

        public bool IsAvailable { get; set; }

        public DateTime? AvailabilityDate { get; set; }

        public int? TenantId { get; set; }

        public string TenantName { get; set; }

        public int? IndustryId { get; set; }

        public Location Location { get; set; }

        public DateTime? LeaseStartDate { get; set; }

        public DateTime? LeaseEndDate { get; set; }

        public decimal? InPlaceRent { get; set; }
    }
}
