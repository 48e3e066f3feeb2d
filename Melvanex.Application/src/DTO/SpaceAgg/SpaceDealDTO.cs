/*
 * One space offered in a deal, with numeric and text unit numbers, floor, area and availability
 * date.
 */
using System;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceDealDTO
    {
        public int SpaceId { get; set; }
        public int? UnitNumber { get; set; }
        public string TextNumber { get; set; }
        public string Floor { get; set; }
        public decimal RentableArea { get; set; }
        public DateTime Availabilty { get; set; }
    }
}
