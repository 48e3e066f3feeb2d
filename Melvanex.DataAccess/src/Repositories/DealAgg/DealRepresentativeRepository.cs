/*
 * Stores and removes deal-to-contact links through the generic base repository, which is built
 * with "DealRepresentatives" and a connection string name.
 */
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Contacts linked to deals, table "dealrepresentatives".
    /// </summary>
    public class DealRepresentativeRepository : Repository<DealRepresentative>, IDealRepresentativeRepository
    {
        public DealRepresentativeRepository(string connectionStringName = DefaultConnectionName)
            : base("DealRepresentatives", connectionStringName)
        {
        }

        public Task SaveAsync(DealRepresentative representative)
        {
            // Returns the base insert's task unchanged, passing null as its second argument;
            // RemoveAsync does the same with the base delete.
            return InsertAsync(representative, null);
        }

        public Task RemoveAsync(DealRepresentative representative)
        {
            return DeleteAsync(representative, null);
        }
    }
}
