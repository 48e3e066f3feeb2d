/*
 * Exposes localized deal stage names through the generic base repository, built with
 * "DealStageLocales" and a connection string name that defaults to the base's.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Localized deal stage names, table "dealstagelocales".
    /// </summary>
    public class DealStageLocaleRepository : Repository<DealStageLocale>, IDealStageLocaleRepository
    {
        public DealStageLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("DealStageLocales", connectionStringName)
        {
        }
    }
}
