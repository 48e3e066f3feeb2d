/*
 * Binds the generic Repository operations for DealDeadStageReasonLocale to
 * DealDeadStageReasonLocales. The dead-stage information reads join it on reason id and localeid
 * to name the reason.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Localized reasons a deal went dead, table "dealdeadstagereasonlocales".
    /// </summary>
    public class DealDeadStageReasonLocaleRepository : Repository<DealDeadStageReasonLocale>, IDealDeadStageReasonLocaleRepository
    {
        public DealDeadStageReasonLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("DealDeadStageReasonLocales", connectionStringName)
        {
        }
    }
}
