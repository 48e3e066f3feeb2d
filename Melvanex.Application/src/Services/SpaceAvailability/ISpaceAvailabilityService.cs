/*
 * Returns availability statistics as a sequence, all selected by one
 * SpaceAvailabilitySearchRequest.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.SpaceAvailabilityAgg;

namespace Melvanex.Application.Services.SpaceAvailability
{
    public interface ISpaceAvailabilityService
    {
        Task<IEnumerable<SpaceAvailabilityStatsDTO>> GetStats(SpaceAvailabilitySearchRequest request);
    }
}
