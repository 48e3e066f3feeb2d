/*
 * Binds the generic Repository operations for DealDeadStageOutcomeLocale to
 * DealDeadStageOutcomeLocales. The dead-stage information reads join this table on outcome id and
 * localeid to name the outcome.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Localized outcomes of dead deals, table "dealdeadstageoutcomelocales".
    /// </summary>
    public class DealDeadStageOutcomeLocaleRepository : Repository<DealDeadStageOutcomeLocale>, IDealDeadStageOutcomeLocaleRepository
    {
        public DealDeadStageOutcomeLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("DealDeadStageOutcomeLocales", connectionStringName)
        {
        }
    }
}
