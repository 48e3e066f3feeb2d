/*
 * Filters for availability searches by assets, cities and markets, plus one dated availability
 * rate point for the results.
 */
using System;

namespace Melvanex.Application.DTO.SpaceAvailabilityAgg
{
    public class SpaceAvailabilitySearchRequest
    {
        public int[] Assets { get; set; }
        public string[] Cities { get; set; }
        public int[] Markets { get; set; }
    }

    public class SpaceAvailabilityStatsDTO
    {
        public decimal AvailabilityRate { get; set; }
        public DateTime Date { get; set; }
    }
}
