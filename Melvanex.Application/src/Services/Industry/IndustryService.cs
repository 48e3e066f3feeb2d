/*
 * Reads the industries for the current user's locale from IIndustryLocaleRepository, sorted by id,
 * and maps them to IndustryDTO through the type adapter. No permission check is made before the
 * query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.IndustryAgg;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.IndustryAgg;
using Melvanex.Domain.Aggregates.IndustryAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Industry
{
    public class IndustryService : IIndustryService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IIndustryLocaleRepository _industryRepository;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IUserContext<int> _userContext;

        public IndustryService(IIndustryLocaleRepository industryRepository, ITypeAdapter typeAdapter,
            IUserContext<int> userContext)
        {
            _industryRepository = industryRepository;
            _typeAdapter = typeAdapter;
            _userContext = userContext;
        }

        public async Task<IEnumerable<IndustryDTO>> GetIndustryLocalizations()
        {
            Logger.Debug("IndustryService: Getting all localized industries.");
            // Only rows of the context locale come back, sorted by id. That same locale value keys
            // the cached copy in CachedIndustryService.
            var industries = await _industryRepository.FindAsync(
                IndustryLocaleSpecifications.ByLocaleId(_userContext.LocaleId),
                IndustryLocaleSpecifications.Sorted.ById());
            return _typeAdapter.Create<IEnumerable<IndustryLocale>, IEnumerable<IndustryDTO>>(industries);
        }
    }
}
