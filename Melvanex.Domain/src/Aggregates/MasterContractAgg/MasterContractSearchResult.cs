using System;

namespace Melvanex.Domain.Aggregates.MasterContractAgg
{
    /// <summary>
    /// A master contract found by a contract search, with its tenant and totals over its spaces.
    /// </summary>
    public class MasterContractSearchResult : IBrokerSpecific
    {
        public int Id { get; set; }

        public int BrokerId { get; set; }

        public int AssetId { get; set; }

        public int IndustryId { get; set; }

        public string ContractNumber { get; set; }

        public string TenantName { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public decimal TotalArea { get; set; }

        public decimal TotalRentCost { get; set; }

        public decimal NetRentCost { get; set; }

        public decimal AverageMeterCost { get; set; }
    }
}
