/*
 * Loads deal options as whole graphs, either one option by id or all of a deal's options. Each
 * option comes with its objects, and each object with its spaces. It also deletes an option row.
 * Both reads go through LoadAsync, which puts one condition into GraphSql's three queries and
 * joins the three result sets in memory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Space options offered in deals, table "dealoptions"; the graph reads add the option objects
    /// (with asset and asset object names) and their spaces (with number and area).
    /// </summary>
    public class DealOptionRepository : Repository<DealOption>, IDealOptionRepository
    {
        /// <summary>
        /// Every query joins back to dealoptions o, so one condition on o selects the options,
        /// their objects and their spaces alike. The LEFT JOINs keep objects and spaces whose
        /// asset, asset object or space row is missing. The space name is its numeric number as
        /// text, or else its text number.
        /// </summary>
        private const string GraphSql =
            @"SELECT o.* FROM dealoptions o WHERE {0} ORDER BY o.id;
              SELECT oo.*, ao.assetid, a.name AS assetname, ao.name AS assetobjectname
              FROM dealoptionobjects oo
              JOIN dealoptions o ON o.id = oo.dealoptionid
              LEFT JOIN assetobjects ao ON ao.id = oo.assetobjectid
              LEFT JOIN assets a ON a.id = ao.assetid
              WHERE {0} ORDER BY oo.id;
              SELECT os.*, COALESCE(s.numericnumber::text, s.textnumber) AS name, s.textnumber, s.numericnumber, s.rentablearea
              FROM dealoptionspaces os
              JOIN dealoptionobjects oo ON oo.id = os.dealoptionobjectid
              JOIN dealoptions o ON o.id = oo.dealoptionid
              LEFT JOIN spaces s ON s.id = os.spaceid
              WHERE {0} ORDER BY os.id";

        public DealOptionRepository(string connectionStringName = DefaultConnectionName)
            : base("DealOptions", connectionStringName)
        {
        }

        public async Task<DealOption> GetByIdAsync(int id)
        {
            // Null when no option has that id.
            return (await LoadAsync("o.id = @id", new { id }).ConfigureAwait(false)).FirstOrDefault();
        }

        public Task<IEnumerable<DealOption>> GetByDealIdAsync(int dealId)
        {
            return LoadAsync("o.dealid = @dealId", new { dealId });
        }

        public Task RemoveByIdAsync(int id)
        {
            // Deletes only the option row; its objects and spaces are removed by their own
            // repositories.
            return ExecuteAsync("DELETE FROM dealoptions WHERE id = @id", new { id });
        }

        /// <summary>
        /// condition is inserted as SQL text into all three queries and must use the alias o; its
        /// values go in param.
        /// </summary>
        private Task<IEnumerable<DealOption>> LoadAsync(string condition, object param)
        {
            return RunAsync(null, async (c, t) =>
            {
                using (var grid = await c.QueryMultipleAsync(string.Format(GraphSql, condition), param, t).ConfigureAwait(false))
                {
                    var options = (await grid.ReadAsync<DealOption>().ConfigureAwait(false)).ToList();
                    var objects = (await grid.ReadAsync<DealOptionObject>().ConfigureAwait(false)).ToList();
                    // A lookup yields an empty group for a missing key, so an object without
                    // spaces, or an option without objects, gets an empty list rather than null.
                    // Each group keeps the id order from the SQL.
                    var spaces = (await grid.ReadAsync<DealOptionSpace>().ConfigureAwait(false)).ToLookup(s => s.DealOptionObjectId);
                    objects.ForEach(o => o.Spaces = spaces[o.Id].ToList());
                    var byOption = objects.ToLookup(o => o.DealOptionId);
                    options.ForEach(o => o.Objects = byOption[o.Id].ToList());
                    return (IEnumerable<DealOption>)options;
                }
            });
        }
    }
}
