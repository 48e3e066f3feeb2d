/*
 * One space on a stacking-plan floor, with its tenant, lease dates, area, rent, industry, location
 * and availability; the tenant, lease, rent and industry fields are nullable.
 */
using Melvanex.Application.DTO.LocationAgg;
using System;

namespace Melvanex.Application.DTO.StackingPlanAgg
{
    public class StackingPlanSpaceDTO
    {
        public int? TenantId { get; set; }

        public string TenantName { get; set; }

        public int SpaceId { get; set; }

        public string SpaceNumber { get; set; }

        public int SpaceType { get; set; }

        public DateTime? LeaseStartDate { get; set; }

        public DateTime? LeaseEndDate { get; set; }

        public decimal SpaceArea { get; set; }

        public decimal? InPlaceRent { get; set; }

        /// <summary>
        /// Null whenever InPlaceRent is null, otherwise rent times area; for example 12.5 × 80 =
        /// 1000.
        /// </summary>
        public decimal? NetRent => InPlaceRent * SpaceArea;

        public int? IndustryId { get; set; }

        /// <summary>
        /// Starts as an empty LocationDTO, so Location is not null unless a caller sets it so.
        /// </summary>
        public LocationDTO Location { get; set; } = new LocationDTO();

        public bool IsAvailable { get; set; }

        public DateTime? AvailabilityDate { get; set; }
    }
}
