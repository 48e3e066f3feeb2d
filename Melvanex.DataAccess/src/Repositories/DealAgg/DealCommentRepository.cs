/*
 * Reads deal comments as search items with their writer's name: one by id, a page of a deal's
 * comments, a deal's newest comment, and the newest comment of each of a client's deals. ItemSql
 * is shared: DealRepository embeds it in a lateral join to attach each deal's last comment, and
 * relies on its columns and the alias cm.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Comments on deals, table "dealcomments"; listed newest first with the writer's name.
    /// </summary>
    public class DealCommentRepository : Repository<DealComment>, IDealCommentRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// Comments (alias cm) as search items.
        /// </summary>
        internal const string ItemSql =
            @"SELECT cm.id, cm.dealid, cm.userid, COALESCE(u.displayname, u.username) AS username, cm.createdat, cm.body AS text
              FROM dealcomments cm
              LEFT JOIN users u ON u.id = cm.userid";

        /// <summary>
        /// The id tie-break gives comments with the same createdat a fixed order, so "newest" is
        /// well defined and pages stay stable.
        /// </summary>
        private const string Newest = " ORDER BY cm.createdat DESC, cm.id DESC";

        public DealCommentRepository(string connectionStringName = DefaultConnectionName)
            : base("DealComments", connectionStringName)
        {
        }

        public Task<DealCommentSearchItem> FindByCommentIdAsync(int commentId)
        {
            // Null when no comment has that id.
            return QueryFirstOrDefaultAsync<DealCommentSearchItem>(ItemSql + " WHERE cm.id = @commentId", new { commentId });
        }

        /// <summary>
        /// The deal's comments, newest first, skipping offset rows and taking count.
        /// </summary>
        public Task<IEnumerable<DealCommentSearchItem>> FindByDealIdAsync(int dealId, int offset, int count)
        {
            Logger.Debug($"DealCommentRepository: reading comments of deal {dealId}");
            return QueryAsync<DealCommentSearchItem>(ItemSql + " WHERE cm.dealid = @dealId" + Newest + " OFFSET @offset LIMIT @count",
                new { dealId, offset, count });
        }

        public Task<DealCommentSearchItem> FindLastForDealAsync(int dealId)
        {
            // Under Newest, LIMIT 1 yields the newest comment, or null for a deal with no
            // comments.
            return QueryFirstOrDefaultAsync<DealCommentSearchItem>(ItemSql + " WHERE cm.dealid = @dealId" + Newest + " LIMIT 1", new { dealId });
        }

        /// <summary>
        /// The newest comment of each of the client's deals.
        /// </summary>
        public Task<IEnumerable<DealCommentSearchItem>> FindLastForDealsByClientIdAsync(int clientId)
        {
            // DISTINCT ON keeps the first row of each dealid as the ORDER BY sorts them, so that
            // ORDER BY must start with dealid. Sorting next by createdat and id descending makes
            // the kept row the newest. Deals without comments give no row.
            return QueryAsync<DealCommentSearchItem>(
                @"SELECT DISTINCT ON (x.dealid) x.* FROM (" + ItemSql + @"
                    WHERE cm.dealid IN (SELECT id FROM deals WHERE clientid = @clientId)) x
                  ORDER BY x.dealid, x.createdat DESC, x.id DESC",
                new { clientId });
        }
    }
}
