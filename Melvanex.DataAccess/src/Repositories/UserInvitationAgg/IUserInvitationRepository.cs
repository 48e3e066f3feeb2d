using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.UserInvitationAgg;

namespace Melvanex.DataAccess.Repositories.UserInvitationAgg
{
    /// <summary>
    /// Invitations sent to new users.
    /// </summary>
    public interface IUserInvitationRepository : IRepository<UserInvitation>
    {
        /// <summary>
        /// The unaccepted invitation with the token, its User loaded, or null.
        /// </summary>
        Task<UserInvitation> GetActiveByToken(string token);
    }
}
