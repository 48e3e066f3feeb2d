using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.DataAccess.Repositories.JournalAgg
{
    /// <summary>
    /// The change journal ("changes") read back as edits: the rows of one correlation id form one
    /// MultiChange, newest edit first.
    /// </summary>
    public class MultiChangeRepository : RepositoryBase, IMultiChangeRepository
    {
        /// <summary>
        /// Journal rows (alias ch) as flat search items with the user's name.
        /// </summary>
        internal const string RowSql =
            @"SELECT ch.correlationid, ch.entitytype, ch.entityid, ch.userid, COALESCE(u.displayname, u.username) AS username,
                     ch.timestamp, ch.changetype, ch.propertyname, ch.oldvalue, ch.newvalue
              FROM changes ch
              LEFT JOIN users u ON u.id = ch.userid";


        public MultiChangeRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        public Task<IEnumerable<MultiChange>> FindAsync(int entityId, EntityType type)
        {
            return LoadAsync("ch.entitytype = @type AND ch.entityid = @entityId", new { entityId, type = (int)type });
        }

        public async Task<MultiChange> FindLastAsync(int entityId, EntityType type)
        {
            return (await LoadAsync(
                LastEdit("ch.entityid = @entityId"),
                new { entityId, type = (int)type }).ConfigureAwait(false)).FirstOrDefault();
        }

        /// <summary>
        /// The newest edit of each of the client's deals.
        /// </summary>
        public Task<IEnumerable<MultiChange>> FindLastForDealsByClientIdAsync(int clientId)
        {
            return LoadAsync(
                LastEdit("ch.entityid IN (SELECT id FROM deals WHERE clientid = @clientId)"),
                new { clientId, type = (int)EntityType.Deal });
        }

        /// <summary>
        /// A condition on ch matching the rows of the newest edit of each entity of type @type that
        /// the given condition on ch selects.
        /// </summary>
        internal static string LastEdit(string condition)
        {
            return @"(ch.entityid, ch.correlationid) IN (
                       SELECT DISTINCT ON (ch.entityid) ch.entityid, ch.correlationid
                       FROM changes ch
                       WHERE ch.entitytype = @type AND " + condition + @"
                       ORDER BY ch.entityid, ch.timestamp DESC NULLS LAST, ch.id DESC)";
        }

        /// <summary>
        /// The journal rows matching the condition on ch, grouped into edits, newest first.
        /// </summary>
        internal async Task<IEnumerable<MultiChange>> LoadAsync(string condition, object param)
        {
            var rows = await QueryAsync<ChangeSearchItem>(
                RowSql + " WHERE " + condition + " ORDER BY ch.timestamp DESC NULLS LAST, ch.id", param).ConfigureAwait(false);
            return rows.GroupBy(r => new { r.EntityId, r.CorrelationId }).Select(g => new MultiChange
            {
                CorrelationId = g.Key.CorrelationId,
                EntityType = g.First().EntityType,
                EntityId = g.Key.EntityId,
                UserId = g.First().UserId,
                UserName = g.First().UserName,
                Timestamp = g.Max(r => r.Timestamp),
                Modifications = g.Select(r => new Modification
                {
                    ChangeType = r.ChangeType,
                    PropertyName = r.PropertyName,
                    OldValue = r.OldValue,
                    NewValue = r.NewValue
                }).ToList()
            }).ToList();
        }
    }
}
