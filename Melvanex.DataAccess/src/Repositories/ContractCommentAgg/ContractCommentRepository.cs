/*
 * Reads comments on master contracts as search items, each with its writer's name: either one
 * comment by id or a page of a contract's comments. The generic operations come from
 * Repository<ContractComment>, bound to ContractComments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ContractCommentAgg;

namespace Melvanex.DataAccess.Repositories.ContractCommentAgg
{
    /// <summary>
    /// Comments on master contracts, table "contractcomments"; listed with their writer's name.
    /// </summary>
    public class ContractCommentRepository : Repository<ContractComment>, IContractCommentRepository
    {
        /// <summary>
        /// The LEFT JOIN keeps comments whose user row is gone, with Username then null. The
        /// aliases Username and Text map onto the item's properties.
        /// </summary>
        private const string SearchItemSql =
            @"SELECT cc.id, cc.mastercontractid, cc.userid, COALESCE(u.displayname, u.username) AS Username, cc.createdat, cc.body AS Text
              FROM contractcomments cc
              LEFT JOIN users u ON u.id = cc.userid";

        public ContractCommentRepository(string connectionStringName = DefaultConnectionName)
            : base("ContractComments", connectionStringName)
        {
        }

        public async Task<ContractCommentSearchItem> FindByCommentIdAsync(int commentId)
        {
            // Null when no comment has that id.
            return (await QueryAsync<ContractCommentSearchItem>(SearchItemSql + " WHERE cc.id = @commentId", new { commentId }).ConfigureAwait(false)).FirstOrDefault();
        }

        /// <summary>
        /// The contract's comments, newest first, skipping offset and taking count.
        /// </summary>
        public Task<IEnumerable<ContractCommentSearchItem>> FindByContractIdAsync(int contractId, int offset, int count)
        {
            // Sorting by id after createdat gives comments with equal times a fixed order, so
            // pages neither overlap nor skip rows. For example, offset 20 and count 10 return the
            // 21st to 30th newest.
            return QueryAsync<ContractCommentSearchItem>(
                SearchItemSql + " WHERE cc.mastercontractid = @contractId ORDER BY cc.createdat DESC, cc.id DESC OFFSET @offset LIMIT @count",
                new { contractId, offset, count });
        }
    }
}
