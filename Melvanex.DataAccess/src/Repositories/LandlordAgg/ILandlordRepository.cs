/*
 * Landlord repository with one added lookup by broker.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.LandlordAgg;

namespace Melvanex.DataAccess.Repositories.LandlordAgg
{
    /// <summary>
    /// Landlords.
    /// </summary>
    public interface ILandlordRepository : IRepository<Landlord>
    {
        /// <summary>
        /// A null brokerId lists the landlords of every broker, ordered by name.
        /// </summary>
        Task<IEnumerable<Landlord>> FindAllByBrokerIdAsync(int? brokerId);
    }
}
