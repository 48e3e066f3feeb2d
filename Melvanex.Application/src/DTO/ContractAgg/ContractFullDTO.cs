using System;
using System.Collections.Generic;
using System.Linq;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.DTO.MasterContractAgg;
using Melvanex.Application.DTO.RepresentativeAgg;

namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary>
    /// Full contract view; Spaces, Attachments and RenewallOptions start as empty sequences, so
    /// callers need not null-check them unless a mapper assigns null.
    /// </summary>
    public class ContractFullDTO
    {
        /// <summary>
        /// Gets or sets contract id.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets broker id.
        /// </summary>
        public int BrokerId { get; set; }
        /// <summary>
        /// Gets or sets client id.
        /// </summary>
        public int ClientId { get; set; }
        /// <summary>
        /// Gets or sets contract number.
        /// </summary>
        public string ContractNumber { get; set; }
        /// <summary>
        /// Gets or sets lease start date.
        /// </summary> 
        public DateTime LeaseStartDate { get; set; }
        /// <summary>
        /// Gets or sets lease end date.
        /// </summary>
        public DateTime? LeaseEndDate { get; set; }
        /// <summary>
        /// Gets or sets total area.
        /// </summary>
        public decimal TotalArea { get; set; }
        /// <summary>
        /// Gets or sets in place rent.
        /// </summary>
        public decimal InPlaceRent { get; set; }
        /// <summary>
        /// Gets or sets net rent PSQM.
        /// </summary>
        public decimal NetRentCost { get; set; }
        /// <summary>
        /// Gets or sets average meter cost.
        /// </summary> 
        public decimal AverageMeterCost { get; set; }
        /// <summary>
        /// Gets or sets industry id.
        /// </summary>
        public int IndustryId { get; set; }
        /// <summary>
        /// Gets or sets status.
        /// <summary>
        public ContractStateDTO Status { get; set; }
        /// <summary>
        /// Gets spaces.
        /// <summary>
        public IEnumerable<ContractSpaceDTO> Spaces { get; set; } = Enumerable.Empty<ContractSpaceDTO>();
        /// <summary>
        /// Client and Representatives have no default and may be null when not loaded.
        /// </summary>
        public ClientDTO Client { get; set; }
        public IEnumerable<RepresentativeDTO> Representatives { get; set; }

        /// <summary>
        /// Renewal Strategy
        /// </summary>
        public RenewalStrategyDTO RenewalStrategy { get; set; }
        /// <summary>
        /// Property flag to determine if the contract information is archived
        /// That is true in case of the master contract state is Extend or Renew
        /// </summary>
        public bool IsArchived { get; set; }

        /// <summary> 
        /// Gets attachments 
        /// </summary>
        public IEnumerable<MasterContractAttachmentDTO> Attachments { get; set; } 
            = Enumerable.Empty<MasterContractAttachmentDTO>();
        
        /// <summary>
        /// Renewal options shown with the contract, defaulting to empty.
        /// </summary>
        public IEnumerable<ContractOptionsDTO> RenewallOptions { get; set; } 
            = Enumerable.Empty<ContractOptionsDTO>();
    }
}
