using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.IndustryAgg;

namespace Melvanex.DataAccess.Repositories.IndustryAgg
{
    /// <summary>
    /// Localized industry names.
    /// </summary>
    public interface IIndustryLocaleRepository : IRepository<IndustryLocale>
    {
    }
}
