/*
 * Adds industry, net rent, area and master contract to the base, and hides the base StartsAt with
 * a nullable one.
 */
using System;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceContractDTO : SpaceContractBaseDTO
    {
        public int? IndustryId { get; set; }
        /// <summary>
        /// Separate storage from the base StartsAt; code typed as SpaceContractBaseDTO, such as
        /// SpaceSearchItemDTO.Status, reads the base value.
        /// </summary>
        public new DateTime? StartsAt { get; set; }
        public decimal NetRent { get; set; }
        public decimal RentableArea { get; set; }
        public int MasterContractId { get; set; }
    }
}
