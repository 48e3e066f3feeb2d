/*
 * Holds the full set of fields for updating a contract, including its ids, contract number, lease
 * dates and monthly costs, and is checked by data annotations.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.ContractAgg
{
    public class UpdateContractRequest
    {
        /// <summary>
        /// Range(1, int.MaxValue) makes each of these ids positive; 0 or a negative id fails
        /// validation.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int Id { get; set; }
        [Required]
        [Range(1, int.MaxValue)]
        public int BrokerId { get; set; }
        [Required]
        [Range(1, int.MaxValue)]
        public int ClientId { get; set; }
        [Required]
        [Range(1, int.MaxValue)]
        public int SpaceId { get; set; }
        [Required]
        [Range(1, int.MaxValue)]
        public int AssetId { get; set; }
        /// <summary>
        /// The contract number must be present and at most 20 characters long.
        /// </summary>
        [Required]
        [StringLength(20)]
        public string ContractNumber { get; set; }
        [Required]
        public DateTime StartsAt { get; set; }
        [Required]
        public DateTime EndsAt { get; set; }
        [Required]
        public decimal SpaceMonthlyRentCost { get; set; }
        /// <summary>
        /// Garage, additional, other and VAT costs have no attributes, so an omitted value binds as
        /// 0.
        /// </summary>
        public decimal GarageMonthlyRentCost { get; set; }
        [Required]
        public decimal SpaceMonthlyRentCostPerMeter { get; set; }
        public decimal GarageMonthlyRentCostPerGarage { get; set; }
        public decimal AdditionalCosts { get; set; }
        public decimal OtherCosts { get; set; }
        public decimal VATCosts { get; set; }
    }
}
