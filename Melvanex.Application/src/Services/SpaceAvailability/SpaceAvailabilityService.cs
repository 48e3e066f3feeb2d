/*
 * Returns dated space availability rates for the request's asset, market and city filters, limited
 * to the current user's broker. Each repository row becomes a DTO that holds its date and the
 * available area as a percentage of the total area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.SpaceAvailabilityAgg;
using Melvanex.DataAccess.Repositories.SpaceAvailabilityAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.SpaceAvailability {

    public class SpaceAvailabilityService : ISpaceAvailabilityService {

        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly ISpaceAvailabilityStatsRepository _spaceAvailabilityStatsRepository;
        private readonly IUserContext<int> _userContext;

        public SpaceAvailabilityService(ISpaceAvailabilityStatsRepository spaceAvailabilityStatsRepository, 
            IUserContext<int> userContext) {
            _spaceAvailabilityStatsRepository = spaceAvailabilityStatsRepository;
            _userContext = userContext;
        }

        public async Task<IEnumerable<SpaceAvailabilityStatsDTO>> GetStats(SpaceAvailabilitySearchRequest request) {
            Logger.Debug($"SpaceAvailabilityService: requesting availability statistics");
            // A zero total area gives a rate of zero instead of dividing by zero. For example, 1
            // available out of 800 total is 0.125, which AwayFromZero rounds to 0.13, where
            // banker's rounding would give 0.12.
            var stats = (await _spaceAvailabilityStatsRepository.GetStatsAsync(request.Assets, request.Markets, request.Cities, _userContext.BrokerId))
                .Select(item => new { item, availabilityRate = item.TotalSpacesArea != decimal.Zero ? item.TotalAvailableArea * 100m / item.TotalSpacesArea : decimal.Zero})
                .Select(a => new SpaceAvailabilityStatsDTO {
                    Date = a.item.Date,
                    AvailabilityRate = Decimal.Round(a.availabilityRate, 2, MidpointRounding.AwayFromZero)
                });
            // ToList runs the projection once, before the result is returned.
            return stats.ToList();
        }
    }
}
