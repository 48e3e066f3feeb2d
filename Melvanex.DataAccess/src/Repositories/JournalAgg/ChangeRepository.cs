/*
 * Plain repository over the Changes journal table. MultiChangeRepository reads the same table back
 * grouped into edits.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.DataAccess.Repositories.JournalAgg
{
    /// <summary>
    /// The change journal, table "changes".
    /// </summary>
    public class ChangeRepository : Repository<Change>, IChangeRepository
    {
        public ChangeRepository(string connectionStringName = DefaultConnectionName)
            : base("Changes", connectionStringName)
        {
        }
    }
}
