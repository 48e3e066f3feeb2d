using System;

namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary>
    /// Contract DTO
    /// </summary>
    public class ContractDTO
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
        /// Gets or sets space id.
        /// </summary>
        public int SpaceId { get; set; }
        /// <summary>
        /// Gets or sets master contract id.
        /// </summary>
        public int MasterContractId { get; set; }
        /// <summary>
        /// Gets or sets contract number.
        /// </summary>
        public string ContractNumber { get; set; }
        /// <summary>
        /// Gets or sets lease start date.
        /// </summary> 
        public DateTime StartsAt { get; set; }
        /// <summary>
        /// Gets or sets lease end date.
        /// </summary>
        public DateTime EndsAt { get; set; }
        /// <summary>
        /// Gets or sets space monthly rent cost.
        /// </summary>
        public decimal SpaceMonthlyRentCost { get; set; }
        /// <summary>
        /// Gets or sets garages monthly rent cost.
        /// </summary>
        public decimal GarageMonthlyRentCost { get; set; }
        /// <summary>
        /// Gets or sets space monthly rent cost per meter.
        /// </summary>
        public decimal SpaceMonthlyRentCostPerMeter { get; set; }
        /// <summary>
        /// Gets or sets space monthly rent cost per garage.
        /// </summary> 
        public decimal GarageMonthlyRentCostPerGarage { get; set; }
        /// <summary>
        /// Gets or sets additional costs.
        /// </summary>
        public decimal AdditionalCosts { get; set; }
        /// <summary>
        /// Gets or sets other costs.
        /// </summary>
        public decimal OtherCosts { get; set; }
        /// <summary>
        /// Gets or sets vat costs.
        /// </summary>
        public decimal VATCosts { get; set; }
        /// <summary>
        /// Gets contract total cost.
        /// </summary>
        public decimal TotalCost { get => SpaceMonthlyRentCost + GarageMonthlyRentCost + AdditionalCosts + OtherCosts + VATCosts; }
    }
}
