/*
 * Reads of the change journal grouped into edits, one MultiChange per entity and correlation id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.DataAccess.Repositories.JournalAgg
{
    /// <summary>
    /// The change journal grouped by correlation id.
    /// </summary>
    public interface IMultiChangeRepository
    {
        Task<IEnumerable<MultiChange>> FindAsync(int entityId, EntityType type);

        /// <summary>
        /// Returns the newest edit of one entity, or the default when it has no journal rows.
        /// </summary>
        Task<MultiChange> FindLastAsync(int entityId, EntityType type);

        Task<IEnumerable<MultiChange>> FindLastForDealsByClientIdAsync(int clientId);
    }
}
