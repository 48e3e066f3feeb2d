/*
 * Deal option objects: the generic operations, plus removal of every object of one option.
 */
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Asset objects within deal options, table "dealoptionobjects".
    /// </summary>
    public class DealOptionObjectRepository : Repository<DealOptionObject>, IDealOptionObjectRepository
    {
        public DealOptionObjectRepository(string connectionStringName = DefaultConnectionName)
            : base("DealOptionObjects", connectionStringName)
        {
        }

        public Task RemoveByOptionIdAsync(int optionId)
        {
            // Run DealOptionSpaceRepository.RemoveByOptionIdAsync before this. It finds the spaces
            // through these rows, so once they are deleted it matches nothing.
            return ExecuteAsync("DELETE FROM dealoptionobjects WHERE dealoptionid = @optionId", new { optionId });
        }
    }
}
