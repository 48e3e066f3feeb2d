/*
 * Describes one space in a contract request by its space id, rentable area, in-place rent and
 * space type. ToString prints all four fields.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.ContractAgg
{
    public class ContractSpaceDetailsDTO
    {
        [Required]
        public int SpaceId { get; set; }
        [Required]
        public decimal RentableArea { get; set; }
        [Required]
        public decimal InPlaceRent { get; set; }
        [Required]
        public int SpaceTypeId { get; set; }

        public override string ToString()
        {
            return $"SpaceId: {SpaceId}" +
                   $"RentableArea: {RentableArea}" +
                   $"InPlaceRent: {InPlaceRent}" +
                   $"SpaceTypeId: {SpaceTypeId}";
        }
    }
}
