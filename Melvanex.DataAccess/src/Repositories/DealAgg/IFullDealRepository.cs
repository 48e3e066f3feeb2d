using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Deals with their related data loaded and localized.
    /// </summary>
    public interface IFullDealRepository
    {
        Task<FullDeal> GetAsync(int id, int? brokerId, int localeId);

        Task<IEnumerable<FullDeal>> GetByClientIdAsync(int clientId, int localeId);
    }
}
