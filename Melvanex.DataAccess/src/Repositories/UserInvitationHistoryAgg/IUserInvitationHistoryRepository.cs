using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.UserInvitationHistoryAgg;

namespace Melvanex.DataAccess.Repositories.UserInvitationHistoryAgg
{
    /// <summary>
    /// When invitations were sent.
    /// </summary>
    public interface IUserInvitationHistoryRepository : IRepository<UserInvitationHistoryItem>
    {
    }
}
