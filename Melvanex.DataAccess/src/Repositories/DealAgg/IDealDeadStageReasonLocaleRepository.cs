using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Localized deal dead stage reason names.
    /// </summary>
    public interface IDealDeadStageReasonLocaleRepository : IRepository<DealDeadStageReasonLocale>
    {
    }
}
