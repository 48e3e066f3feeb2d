using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Localized deal type names.
    /// </summary>
    public interface IDealTypeLocaleRepository : IRepository<DealTypeLocale>
    {
    }
}
