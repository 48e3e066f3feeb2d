using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.StackingPlanAgg;

namespace Melvanex.DataAccess.Repositories.StackingPlanAgg
{
    /// <summary>
    /// Stacking plans of asset objects.
    /// </summary>
    public interface IStackingPlanRepository
    {
        Task<StackingPlan> Get(int assetId, int assetObjectId);
    }
}
