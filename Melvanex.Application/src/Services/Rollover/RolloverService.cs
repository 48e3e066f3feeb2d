/*
 * Computes rollover statistics for the current user's broker. One repository call returns a total
 * per label, and a second returns detail rows. Each label's DTO then receives the five detail rows
 * with the earliest expiration dates. Both calls use the same filters and the same broker id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.RolloverAgg;
using Melvanex.Application.Security;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.RolloverAgg;
using Melvanex.Domain.Aggregates.RolloverAgg;

namespace Melvanex.Application.Services.Rollover {
    public class RolloverService : IRolloverService {
        private readonly IUserContext<int> _userContext;
        private readonly ISecurityService _securityService;
        private readonly IRolloverRepository _rolloverRepository;
        private readonly ITypeAdapter _typeAdapter;

        public RolloverService(IUserContext<int> userContext,
            ISecurityService securityService,
            IRolloverRepository rolloverRepository,
            ITypeAdapter typeAdapter) {
            _userContext = userContext;
            _securityService = securityService;
            _rolloverRepository = rolloverRepository;
            _typeAdapter = typeAdapter;
        }
        public async Task<IEnumerable<RolloverDTO>> CalculateAsync(int[] assetIds, string[] cities, int[] marketIds) {
            // The permission check for reading rollover statistics runs before either repository
            // call.
            _securityService.CanDo(Activities.RolloverAgg.ReadStatistic);

            IEnumerable<RolloverItem> rolloverItems = await _rolloverRepository.Get(assetIds, cities, marketIds, _userContext.BrokerId);
            // ToDictionary keys on Label, so two items with the same label throw
            // ArgumentException; the dictionary lets detail rows be matched to their totals by
            // label.
            var result = rolloverItems.ToDictionary(elem => elem.Label,
                elem => new RolloverDTO { Label = elem.Label, TotalArea = elem.Data, TotalItemsCount = elem.TotalContractsCount });

            var rolloverItemDetails = await _rolloverRepository.GetDetails(assetIds, cities, marketIds, _userContext.BrokerId);
            foreach (var item in result.Values) {
                // Items stays a deferred LINQ query over the detail rows, so the filter, sort and
                // type adapter run again each time it is enumerated. A label with no matching
                // detail rows gets an empty sequence.
                item.Items = rolloverItemDetails.Where(d => d.Label == item.Label).OrderBy(d => d.ExpirationDate).Take(5).Select(d => _typeAdapter.Create<RolloverItemDetails, RolloverItemDTO>(d));
            }

            return result.Values.ToList();
        }
    }
}
