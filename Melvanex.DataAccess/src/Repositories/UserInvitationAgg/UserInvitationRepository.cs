/*
 * Finds an active invitation by its token and then loads the invited user into it with a second
 * query.
 */
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.UserAgg;
using Melvanex.Domain.Aggregates.UserInvitationAgg;
using Melvanex.Domain.Specifications;

namespace Melvanex.DataAccess.Repositories.UserInvitationAgg
{
    /// <summary>
    /// User invitations, table "userinvitations".
    /// </summary>
    public class UserInvitationRepository : Repository<UserInvitation>, IUserInvitationRepository
    {
        public UserInvitationRepository(string connectionStringName = DefaultConnectionName)
            : base("UserInvitations", connectionStringName)
        {
        }

        public async Task<UserInvitation> GetActiveByToken(string token)
        {
            // The specifications passed here decide which invitations count as active and how ties
            // are ordered.
            var invitation = await FindSingleAsync(
                UserInvitationSpecifications.ActiveByToken(token),
                UserInvitationSpecifications.Sorted.ById(true)).ConfigureAwait(false);
            if (invitation != null)
            {
                // Runs only when an invitation was found, and User stays null if no users row has
                // its UserId.
                invitation.User = await QueryFirstOrDefaultAsync<User>(
                    "SELECT * FROM users WHERE id = @UserId", new { invitation.UserId }).ConfigureAwait(false);
            }

            return invitation;
        }
    }
}
