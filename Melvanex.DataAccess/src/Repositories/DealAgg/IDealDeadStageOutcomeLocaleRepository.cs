using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Localized deal dead stage outcome names.
    /// </summary>
    public interface IDealDeadStageOutcomeLocaleRepository : IRepository<DealDeadStageOutcomeLocale>
    {
    }
}
