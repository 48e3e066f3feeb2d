/*
 * Shared contract fields for a space: id, start and optional end, in-place rent and tenant name.
 */
using System;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceContractBaseDTO
    {
        public int Id { get; set; }
        public DateTime? EndsAt { get; set; }
        public decimal InPlaceRent { get; set; }
        public DateTime StartsAt { get; set; }
        public string TenantName { get; set; }
    }
}
