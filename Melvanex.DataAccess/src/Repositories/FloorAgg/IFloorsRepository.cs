using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.FloorAgg;

namespace Melvanex.DataAccess.Repositories.FloorAgg
{
    /// <summary>
    /// Floors of asset objects.
    /// </summary>
    public interface IFloorsRepository : IRepository<Floor>
    {
    }
}
