/*
 * Lists localized deal stages without a locale argument, or fetches one stage for an explicitly
 * given locale id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.DealAgg;

namespace Melvanex.Application.Services.DealStage
{
    public interface IDealStageService
    {
        Task<IEnumerable<DealStageDTO>> GetLocalizedDealStages();
        Task<DealStageDTO> GetLocalizedDealStage(int stageId, int localeId);
    }
}
