using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Why and how deals died, table "dealdeadstageinformations".
    /// </summary>
    public class DealDeadStageInformationRepository : Repository<DealDeadStageInformation>, IDealDeadStageInformationRepository
    {
        /// <summary>
        /// The records with the outcome and reason named in @localeId and the recording user's name.
        /// </summary>
        internal const string LocalizedSql =
            @"SELECT i.*, o.name AS outcome, r.name AS reason, COALESCE(u.displayname, u.username) AS username
              FROM dealdeadstageinformations i
              LEFT JOIN dealdeadstageoutcomelocales o ON o.id = i.outcomeid AND o.localeid = @localeId
              LEFT JOIN dealdeadstagereasonlocales r ON r.id = i.reasonid AND r.localeid = @localeId
              LEFT JOIN users u ON u.id = i.userid";

        public DealDeadStageInformationRepository(string connectionStringName = DefaultConnectionName)
            : base("DealDeadStageInformations", connectionStringName)
        {
        }

        public Task<DealDeadStageInformation> GetById(int id, int localeId)
        {
            return QueryFirstOrDefaultAsync<DealDeadStageInformation>(LocalizedSql + " WHERE i.id = @id", new { id, localeId });
        }
    }
}
