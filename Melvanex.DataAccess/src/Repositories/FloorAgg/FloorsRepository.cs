/*
 * Floor repository bound to the Floors table. Every read and write comes from the generic
 * Repository<Floor> base.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.FloorAgg;

namespace Melvanex.DataAccess.Repositories.FloorAgg
{
    /// <summary>
    /// Floors of asset objects, table "floors".
    /// </summary>
    public class FloorsRepository : Repository<Floor>, IFloorsRepository
    {
        public FloorsRepository(string connectionStringName = DefaultConnectionName)
            : base("Floors", connectionStringName)
        {
        }
    }
}
