/*
 * Holds summary figures for a contract search: area under active contracts, area expiring within
 * one, three, six and twelve months, and the total item count.
 */
namespace Melvanex.Application.DTO.ContractAgg
{
    public class ContractStatsDTO
    {
        public decimal TotalAreaActiveContract { get; set; }
        public decimal TotalAreaExpiresInOneMonth { get; set; }
        public decimal TotalAreaExpiresInThreeMonth { get; set; }
        public decimal TotalAreaExpiresInSixMonth { get; set; }
        public decimal TotalAreaExpiresInOneYear { get; set; }
        public int TotalItemsCount { get; set; }
    }
}
