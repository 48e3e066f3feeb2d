using System;
using Melvanex.Domain.Aggregates.MasterContractAgg;

namespace Melvanex.Domain.Aggregates.ContractAgg
{
    /// <summary>
    /// The lease of one space under a master contract, with its monthly costs and renewal option.
    /// </summary>
    public class Contract : IBrokerSpecific
    {
        public int Id { get; set; }

        public int MasterContractId { get; set; }

        public int? BrokerId { get; set; }

        public int ClientId { get; set; }

        public int SpaceId { get; set; }

        public int SpaceTypeId { get; set; }

        public string ContractNumber { get; set; }

        public DateTime StartsAt { get; set; }

        public DateTime EndsAt { get; set; }

        public decimal RentableArea { get; set; }

        public decimal SpaceMonthlyRentCost { get; set; }

        public decimal SpaceMonthlyRentCostPerMeter { get; set; }

        public decimal GarageMonthlyRentCost { get; set; }

        public decimal GarageMonthlyRentCostPerGarage { get; set; }

        public decimal AdditionalCosts { get; set; }

        public decimal OtherCosts { get; set; }

        public decimal VATCosts { get; set; }

        public DateTime? RenewalEndDate { get; set; }

        public DateTime? RenewalTill { get; set; }

        public string RenewalValue { get; set; }

        public MasterContract MasterContract { get; set; }

        /// <summary>
        /// A contract without a broker belongs to none, so no broker-bound role may touch it.
        /// </summary>
        int IBrokerSpecific.BrokerId => BrokerId ?? 0;
    }
}
