using System;
using Melvanex.Domain.Aggregates.ClientAgg;

namespace Melvanex.Domain.Aggregates.MasterContractAgg
{
    /// <summary>
    /// A client's lease agreement with a broker, covering one or more spaces (contracts). A
    /// master contract made from a deal keeps the deal's id.
    /// </summary>
    public class MasterContract : IBrokerSpecific
    {
        public int Id { get; set; }

        public int BrokerId { get; set; }

        public int ClientId { get; set; }

        public int? DealId { get; set; }

        public int RenewalStrategyId { get; set; }

        public string ContractNumber { get; set; }

        public DateTime StartsAt { get; set; }

        public DateTime? EndsAt { get; set; }

        public bool IsArchived { get; set; }

        public Client Client { get; set; }
    }
}
