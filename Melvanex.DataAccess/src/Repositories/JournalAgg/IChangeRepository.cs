using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.DataAccess.Repositories.JournalAgg
{
    /// <summary>
    /// The change journal.
    /// </summary>
    public interface IChangeRepository : IRepository<Change>
    {
    }
}
