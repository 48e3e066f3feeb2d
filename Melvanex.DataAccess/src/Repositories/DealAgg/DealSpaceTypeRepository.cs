using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Space types a deal asks for, table "dealspacetypes".
    /// </summary>
    public class DealSpaceTypeRepository : Repository<DealSpaceType>, IDealSpaceTypeRepository
    {
        public DealSpaceTypeRepository(string connectionStringName = DefaultConnectionName)
            : base("DealSpaceTypes", connectionStringName)
        {
        }
    }
}
