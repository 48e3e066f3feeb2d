using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.LocaleAgg;

namespace Melvanex.DataAccess.Repositories.LocaleAgg
{
    /// <summary>
    /// Locale names in each locale.
    /// </summary>
    public interface ILocalizedLocaleRepository : IRepository<LocalizedLocale>
    {
    }
}
