namespace Melvanex.Domain.Aggregates.StatisticsAgg
{
    /// <summary>
    /// Leases in place: how many, their area and their weighted average lease term (WALT).
    /// </summary>
    public class ActiveTenantsGlobalStats
    {
        public int Leases { get; set; }

        public decimal? RentableArea { get; set; }

        public decimal? WALT { get; set; }
    }
}
