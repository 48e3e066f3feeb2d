using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.MasterContractAgg;

namespace Melvanex.DataAccess.Repositories.MasterContractAgg
{
    /// <summary>
    /// Localized renewal strategy names.
    /// </summary>
    public interface IRenewalStrategyLocaleRepository : IRepository<RenewalStrategyLocale>
    {
    }
}
