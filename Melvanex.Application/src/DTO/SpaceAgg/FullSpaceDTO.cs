/*
 * Full space view that replaces the search item's contract with the richer SpaceContractDTO and
 * derives status from it. Because Contract and Status are hidden with new, a reference typed as
 * the base reads the base's separate Contract and its date-based Status.
 */
using System.Linq;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class FullSpaceDTO : SpaceSearchItemDTO
    {
        public string TenantName { get; set; }
        public new SpaceContractDTO Contract { get; set; }
        public bool IsArchived { get; set; }

        /// <summary>
        /// Occupied when Contract is set, otherwise Reserved if any incoming contract exists, else
        /// Vacant; a null IncomingContracts counts as none. Contract null with one incoming
        /// contract gives Reserved.
        /// </summary>
        public new SpaceSearchStatuses Status
        {
            get
            {
                if (Contract != null)
                {
                    return SpaceSearchStatuses.Occupied;
                }
                return IncomingContracts != null && IncomingContracts.Any() ? SpaceSearchStatuses.Reserved : SpaceSearchStatuses.Vacant;
            }
        }
    }
}
