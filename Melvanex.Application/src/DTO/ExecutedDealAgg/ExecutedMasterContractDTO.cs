/*
 * Holds an executed master contract for a deal: its ids, contract number, start date, optional end
 * date, execution date, client and per-space contracts. Each ExecutedContractDTO refers back
 * through ExecutedMasterContractId, and a null EndsAt means no end date is set.
 */
using System;
using System.Collections.Generic;
using Melvanex.Application.DTO.ClientAgg;

namespace Melvanex.Application.DTO.ExecutedDealAgg
{
    public class ExecutedMasterContractDTO
    {

        public int Id { get; set; }

        public int DealId { get; set; }
        public int ClientId { get; set; }
        public string ContractNumber { get; set; }
        public DateTime StartsAt { get; set; }
        public DateTime? EndsAt { get; set; }
        public DateTime DateExecuted { get; set; }
        public int MasterContractId { get; set; }     
        
        public ClientDTO Client { get; set; }
        public IEnumerable<ExecutedContractDTO> Contracts { get; set; }        
    }
}
