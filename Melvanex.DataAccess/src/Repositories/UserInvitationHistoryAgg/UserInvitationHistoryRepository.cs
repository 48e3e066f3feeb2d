/*
 * Stores and reads invitation history items through the generic repository and adds no queries of
 * its own.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.UserInvitationHistoryAgg;

namespace Melvanex.DataAccess.Repositories.UserInvitationHistoryAgg
{
    /// <summary>
    /// Sendings of invitation mails, table "userinvitationhistoryitems".
    /// </summary>
    public class UserInvitationHistoryRepository : Repository<UserInvitationHistoryItem>, IUserInvitationHistoryRepository
    {
        /// <summary>
        /// Passes the table name to the generic repository base.
        /// </summary>
        public UserInvitationHistoryRepository(string connectionStringName = DefaultConnectionName)
            : base("UserInvitationHistoryItems", connectionStringName)
        {
        }
    }
}
