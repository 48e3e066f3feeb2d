/*
 * Representative repository adding a text search within one client's contacts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.RepresentativeAgg;

namespace Melvanex.DataAccess.Repositories.RepresentativeAgg
{
    /// <summary>
    /// Contacts of clients.
    /// </summary>
    public interface IRepresentativeRepository : IRepository<Representative>
    {
        /// <summary>
        /// A null brokerId and a null maxResults leave the broker and the result count
        /// unrestricted.
        /// </summary>
        Task<IEnumerable<Representative>> Search(int clientId, string search, int? brokerId, int? maxResults);
    }
}
