/*
 * Links one space to an executed master contract with its in-place rent and rentable area; the
 * space is available both as SpaceId and as the full Space object.
 */
using Melvanex.Application.DTO.SpaceAgg;

namespace Melvanex.Application.DTO.ExecutedDealAgg
{
    public class ExecutedContractDTO
    {
        public int Id { get; set; }
        public int SpaceId { get; set; }
        public FullSpaceDTO Space { get; set; }

        public int SpaceTypeId { get; set; }

        public int ContractId { get; set; }
        public int ExecutedMasterContractId { get; set; }

        public decimal InPlaceRent { get; set; }
        public decimal RentableArea { get; set; }
    }
}
