/*
 * Declares one call returning the localized DealDeadStageOutcomeDTO list; it takes no locale
 * argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.DealAgg;


namespace Melvanex.Application.Services.DealDeadOutcome
{
    public interface IDealDeadOutcomeService
    {
        Task<IEnumerable<DealDeadStageOutcomeDTO>> GetLocalizedDealDeadStageOutcomes();
    }
}
