using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.DataAccess.Repositories.SpaceAgg
{
    /// <summary>
    /// Localized space type names.
    /// </summary>
    public interface ISpaceTypeLocaleRepository : IRepository<SpaceTypeLocale>
    {
    }
}
