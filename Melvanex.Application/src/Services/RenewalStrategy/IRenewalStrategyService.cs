/*
 * Returns the localized renewal strategy list as RenewalStrategyDTO items, with no locale
 * argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.ContractAgg;

namespace Melvanex.Application.Services.RenewalStrategy
{
    public interface IRenewalStrategyService
    {
        Task<IEnumerable<RenewalStrategyDTO>> GetLocalizedRenewalStrategies();
    }
}
