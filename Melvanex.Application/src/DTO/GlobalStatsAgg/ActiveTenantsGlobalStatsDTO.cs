/*
 * Holds a lease count with nullable totals for rentable area and WALT.
 */
namespace Melvanex.Application.DTO.GlobalStatsAgg
{
    public class ActiveTenantsGlobalStatsDTO
    {
        public int Leases { get; set; }
        public decimal? RentableArea { get; set; }
        public decimal? WALT { get; set; }
    }
}
