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
        /// The records with the outcome and reason named in @localeId; the user and time are those of
        /// the deal's last "marked dead" journal entry, which the service does not set on the record.
        /// </summary>
        internal const string LocalizedSql =
            @"SELECT i.id, i.dealid, i.outcomeid, i.reasonid, i.notes, o.name AS outcome, r.name AS reason,
                     COALESCE(ch.userid, i.userid) AS userid, COALESCE(ch.timestamp, i.timestamp) AS timestamp,
                     COALESCE(u.displayname, u.username) AS username
              FROM dealdeadstageinformations i
              LEFT JOIN dealdeadstageoutcomelocales o ON o.id = i.outcomeid AND o.localeid = @localeId
              LEFT JOIN dealdeadstagereasonlocales r ON r.id = i.reasonid AND r.localeid = @localeId
              LEFT JOIN LATERAL (SELECT l.userid, l.timestamp FROM changes l
                                 WHERE l.entitytype = 1 AND l.entityid = i.dealid AND l.changetype = 8
                                 ORDER BY l.id DESC LIMIT 1) ch ON true
              LEFT JOIN users u ON u.id = COALESCE(ch.userid, i.userid)";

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
