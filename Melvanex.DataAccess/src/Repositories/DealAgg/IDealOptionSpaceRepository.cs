using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Spaces within a deal option object.
    /// </summary>
    public interface IDealOptionSpaceRepository : IRepository<DealOptionSpace>
    {
        Task RemoveByOptionIdAsync(int optionId);
    }
}
