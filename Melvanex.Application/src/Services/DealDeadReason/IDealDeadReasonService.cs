/*
 * Declares one call returning the localized DealDeadStageReasonDTO list; it takes no locale
 * argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.DealAgg;

namespace Melvanex.Application.Services.DealDeadReason
{
    public interface IDealDeadReasonService
    {
        Task<IEnumerable<DealDeadStageReasonDTO>> GetLocalizedDealDeadStageReasons();
    }
}
