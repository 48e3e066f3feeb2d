using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Localized deal stage names.
    /// </summary>
    public interface IDealStageLocaleRepository : IRepository<DealStageLocale>
    {
    }
}
