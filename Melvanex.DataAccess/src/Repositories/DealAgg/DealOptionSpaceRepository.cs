/*
 * Deal option spaces: the generic operations, plus removal of every space of one option.
 */
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Spaces within deal option objects, table "dealoptionspaces".
    /// </summary>
    public class DealOptionSpaceRepository : Repository<DealOptionSpace>, IDealOptionSpaceRepository
    {
        public DealOptionSpaceRepository(string connectionStringName = DefaultConnectionName)
            : base("DealOptionSpaces", connectionStringName)
        {
        }

        public Task RemoveByOptionIdAsync(int optionId)
        {
            // Spaces are reached through dealoptionobjects, so this must run before the option's
            // objects are removed; afterwards no rows match.
            return ExecuteAsync(
                @"DELETE FROM dealoptionspaces
                  WHERE dealoptionobjectid IN (SELECT id FROM dealoptionobjects WHERE dealoptionid = @optionId)",
                new { optionId });
        }
    }
}
