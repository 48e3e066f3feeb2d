using System;

namespace Melvanex.DataAccess.Repositories.SpaceAvailabilityAgg
{
    /// <summary>
    /// Total and available area on one date (per asset when stored, summed when read).
    /// </summary>
    public class SpaceAvailabilityStats
    {
        public DateTime Date { get; set; }
        public decimal TotalSpacesArea { get; set; }
        public decimal TotalAvailableArea { get; set; }
    }
}
