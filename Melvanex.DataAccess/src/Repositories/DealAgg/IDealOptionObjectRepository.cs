using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Asset objects within a deal option.
    /// </summary>
    public interface IDealOptionObjectRepository : IRepository<DealOptionObject>
    {
        Task RemoveByOptionIdAsync(int optionId);
    }
}
