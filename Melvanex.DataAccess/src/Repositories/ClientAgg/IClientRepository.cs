using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ClientAgg;

namespace Melvanex.DataAccess.Repositories.ClientAgg
{
    /// <summary>
    /// Clients (tenants) of a broker.
    /// </summary>
    public interface IClientRepository : IRepository<Client>
    {
        Task<IEnumerable<Client>> FindAllByBrokerIdAsync(int? brokerId);

        Task<Client> FindByIdForBrokerAsync(int id, int? brokerId);

        /// <summary>
        /// The client with its representatives.
        /// </summary>
        Task<Client> FindFullClientByIdForBrokerAsync(int id, int? brokerId);

        Task<IEnumerable<Client>> Search(string searchString, int? brokerId, int? maxResults);
    }
}
