using System;
using System.ComponentModel.DataAnnotations;


namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary>
    /// Create contract and master contract request
    /// </summary>
    public class CreateContractRequest
    {
        /// <summary>
        /// Creates a master contract with its spaces; BrokerId and ClientId must be 1 or more.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int BrokerId { get; set; }
        /// <summary>Gets or sets client Id.</summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int ClientId { get; set; }
        /// <summary>
        /// Required rejects a null array, but an empty array passes.
        /// </summary>
        [Required]
        public ContractSpaceDetailsDTO[] Spaces { get; set; }
        /// <summary>
        /// EndsAt may stay null for an open-ended lease.
        /// </summary>
        [Required]
        public DateTime StartsAt { get; set; }
        /// <summary>
        /// Deal‘s EndsAt
        /// </summary>
        public DateTime? EndsAt { get; set; }
        /// <summary>
        /// Deal‘s id. If it is not null, a new contract and new space should be created for the deal
        /// </summary>
        public int? DealId { get; set; }
    }
}
