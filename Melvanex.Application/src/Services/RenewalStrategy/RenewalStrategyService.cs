/*
 * Loads the renewal strategies for the current user's locale and maps them to DTOs. The locale
 * comes from the user context, and a permission check for listing renewal strategies is made
 * before the query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Application.Security;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.MasterContractAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.RenewalStrategy
{
    public class RenewalStrategyService : IRenewalStrategyService
    {
        #region Variables, Properties

        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly IRenewalStrategyLocaleRepository _renewalStrategyLocaleRepository;
        private readonly ITypeAdapter _typeAdapter;

        #endregion

        #region Ctor
        
        public RenewalStrategyService(ISecurityService securityService, IUserContext<int> userContext, 
            IRenewalStrategyLocaleRepository renewalStrategyLocaleRepository, ITypeAdapter typeAdapter)
        {
            _securityService = securityService;
            _userContext = userContext;
            _renewalStrategyLocaleRepository = renewalStrategyLocaleRepository;
            _typeAdapter = typeAdapter;
        }

        #endregion

        #region GetLocalizedRenewalStrategies

        /// <summary>
        /// CachedRenewalStrategyService calls this on a cache miss, so this result is what gets
        /// cached for each locale, broker and role.
        /// </summary>
        public async Task<IEnumerable<RenewalStrategyDTO>> GetLocalizedRenewalStrategies()
        {
            Logger.Debug("RenewalStrategyService: Getting all renewal strategies for current user locale async");
            // Checked for the ListRenewalStrategies activity before any data is read.
            _securityService.CanDo(Activities.MasterContractAgg.ListRenewalStrategies); 
            // Only rows for the caller's LocaleId are fetched, ordered through the id sort
            // specification.
            var entities = await _renewalStrategyLocaleRepository.FindAsync(
                RenewalStrategyLocaleSpecifications.ByLocaleId(_userContext.LocaleId),
                RenewalStrategyLocaleSpecifications.Sorted.ById(true));
            return _typeAdapter.Create<IEnumerable<RenewalStrategyLocale>, IEnumerable<RenewalStrategyDTO>>(entities);
        }
        #endregion
    }
}
