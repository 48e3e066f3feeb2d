/*
 * Reads the locales as named in the current user's locale from the localized locale repository,
 * sorted by id, and maps each one to a LocaleDTO through the type adapter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.LocaleAgg;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.LocaleAgg;
using Melvanex.Domain.Aggregates.LocaleAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Locale
{
    public class LocaleService : ILocaleService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ILocalizedLocaleRepository _localeRepository;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IUserContext<int> _userContext;

        public LocaleService(ILocalizedLocaleRepository localeRepository,
            ITypeAdapter typeAdapter, IUserContext<int> userContext)
        {
            _localeRepository = localeRepository;
            _typeAdapter = typeAdapter;
            _userContext = userContext;
        }

        public async Task<IEnumerable<LocaleDTO>> GetLocalesAsync()
        {
            Logger.Debug("LocaleService: Getting Locale list async");

            // The user's locale id from the context picks which localized rows are read.
            // Sorted.ById(true) sets the order.
            var domainLocales = await _localeRepository.FindAsync(
                LocalizedLocaleSpecifications.ByInLocaleId(_userContext.LocaleId),
                LocalizedLocaleSpecifications.Sorted.ById(true));

            // Select is deferred, so the adapter runs again each time the returned sequence is
            // enumerated. This includes after CachedLocaleService has stored the sequence in its
            // cache.
            return domainLocales.Select(locale => _typeAdapter.Create<LocalizedLocale, LocaleDTO>(locale));
        }
    }
}
