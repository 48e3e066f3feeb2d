/*
 * Carries a master contract flattened for listing, with no behaviour: ids, lease dates, area and
 * rent totals, archive flag, and renewal terms with the renewal strategy's localized name.
 */
using System;
using Melvanex.Domain.Aggregates.MasterContractAgg;

namespace Melvanex.Domain.Aggregates.ContractAgg
{
    /// <summary>
    /// A master contract with its totals over all leased spaces and its localized renewal strategy.
    /// </summary>
    public class ContractExt : IBrokerSpecific
    {
        public int Id { get; set; }

        /// <summary>
        /// A plain int here, unlike Contract's nullable BrokerId, so IBrokerSpecific needs no
        /// fallback.
        /// </summary>
        public int BrokerId { get; set; }

        public int ClientId { get; set; }

        public int IndustryId { get; set; }

        public string ContractNumber { get; set; }

        public DateTime LeaseStartDate { get; set; }

        /// <summary>
        /// Null leaves the lease open-ended, as with MasterContract.EndsAt.
        /// </summary>
        public DateTime? LeaseEndDate { get; set; }

        public decimal TotalArea { get; set; }

        public decimal InPlaceRent { get; set; }

        public decimal NetRentCost { get; set; }

        public decimal AverageMeterCost { get; set; }

        public bool IsArchived { get; set; }

        public DateTime? RenewalEndDate { get; set; }

        public DateTime? RenewalTill { get; set; }

        public string RenewalValue { get; set; }

        public RenewalStrategyLocale RenewalStrategy { get; set; }
    }
}
