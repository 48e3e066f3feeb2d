using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Why and how deals died.
    /// </summary>
    public interface IDealDeadStageInformationRepository : IRepository<DealDeadStageInformation>
    {
        /// <summary>
        /// The record with its localized reason and outcome.
        /// </summary>
        Task<DealDeadStageInformation> GetById(int id, int localeId);
    }
}
