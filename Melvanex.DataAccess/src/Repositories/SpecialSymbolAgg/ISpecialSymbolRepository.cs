/*
 * Declares lookups of special symbols by symbol type, either for one broker or across all brokers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.SpecialSymbolAgg;

namespace Melvanex.DataAccess.Repositories.SpecialSymbolAgg
{
    /// <summary>
    /// Brokers' special symbols (currency).
    /// </summary>
    public interface ISpecialSymbolRepository : IRepository<SpecialSymbol>
    {
        /// <summary>
        /// Returns one symbol, while the other overload returns a sequence.
        /// </summary>
        Task<SpecialSymbol> GetBySymbolTypeAsync(int symbolTypeId, int brokerId);

        Task<IEnumerable<SpecialSymbol>> GetBySymbolTypeAsync(int symbolTypeId);
    }
}
