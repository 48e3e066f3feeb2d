using System;
using System.Collections.Generic;
using Melvanex.Domain.Aggregates.ClientAgg;

namespace Melvanex.Domain.Aggregates.ExecutedDealAgg
{
    /// <summary>
    /// A copy of the master contract a deal was executed with, as it stood on that day.
    /// </summary>
    public class ExecutedMasterContract
    {
        public int Id { get; set; }

        public int DealId { get; set; }

        public int MasterContractId { get; set; }

        public int ClientId { get; set; }

        public string ContractNumber { get; set; }

        public DateTime StartsAt { get; set; }

        public DateTime? EndsAt { get; set; }

        public DateTime DateExecuted { get; set; }

        public Client Client { get; set; }

        public IEnumerable<ExecutedContract> Contracts { get; set; }
    }
}
