using Melvanex.Application.CustomValidation;

namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary>
    /// Update space contract request
    /// </summary>
    public class UpdateSpaceContractRequest
    {
        /// <summary>
        /// Gets or sets space id.
        /// </summary>
        public int SpaceId { get; set; }
        /// <summary>
        /// Gets or sets master contract id.
        /// </summary>
        public int MasterContractId { get; set; }
        /// <summary>
        /// Gets or sets in Place Rent per sqm.
        /// </summary>
        [PositiveDecimal(true)]
        public decimal InPlaceRent { get; set; }
        /// <summary>
        /// Text used for logging the request.
        /// </summary>
        public override string ToString()
        {
            return $"MasterContractId: {MasterContractId} " +
                   $"SpaceId : {SpaceId} " +
                   $"InPlaceRent : {InPlaceRent} ";
        }
    }
}
