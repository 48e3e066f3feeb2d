using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Space types a deal asks for.
    /// </summary>
    public interface IDealSpaceTypeRepository : IRepository<DealSpaceType>
    {
    }
}
