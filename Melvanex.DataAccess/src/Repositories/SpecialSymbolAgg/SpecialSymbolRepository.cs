using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.SpecialSymbolAgg;
using Melvanex.Domain.Specifications;

namespace Melvanex.DataAccess.Repositories.SpecialSymbolAgg
{
    /// <summary>
    /// Brokers' special symbols, table "specialsymbols".
    /// </summary>
    public class SpecialSymbolRepository : Repository<SpecialSymbol>, ISpecialSymbolRepository
    {
        public SpecialSymbolRepository(string connectionStringName = DefaultConnectionName)
            : base("SpecialSymbols", connectionStringName)
        {
        }

        /// <summary>
        /// The broker's symbol of the type (the first one if there are several), or null.
        /// </summary>
        public Task<SpecialSymbol> GetBySymbolTypeAsync(int symbolTypeId, int brokerId)
        {
            return FindSingleAsync(Specification.Where("SymbolTypeId", symbolTypeId).And("BrokerId", brokerId), new Ordering("Id"));
        }

        /// <summary>
        /// Every broker's symbol of the type.
        /// </summary>
        public Task<IEnumerable<SpecialSymbol>> GetBySymbolTypeAsync(int symbolTypeId)
        {
            return FindAsync(Specification.Where("SymbolTypeId", symbolTypeId), new Ordering("Id"));
        }
    }
}
