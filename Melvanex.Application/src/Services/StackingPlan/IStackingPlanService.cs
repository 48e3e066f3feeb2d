/*
 * Builds one stacking plan for the given asset and asset object.
 */
using System.Threading.Tasks;
using Melvanex.Application.DTO.StackingPlanAgg;

namespace Melvanex.Application.Services.StackingPlan
{
    public interface IStackingPlanService
    {
        Task<StackingPlanDTO> GetStackingPlanAsync(int assetId, int assetObjectId);
    }
}
