/*
 * Declares user management: creation, lookup, listing, search, profile update, password change and
 * reset, and invitation history.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Melvanex.Application.DTO.UserAgg;
using Melvanex.Application.DTO.UserInvitationHistoryAgg;
using Melvanex.Domain.Aggregates.UserAgg;
using Melvanex.Domain.Infrastructure;

namespace Melvanex.Application.Services.User
{
    public interface IUserService
    {
        Task<UserDTO> CreateUserAsync(CreateUserRequest request);

        /// <summary>
        /// brokerId is nullable and marked ValidateNever, unlike the Range-checked brokerId filters
        /// of the client and landlord services.
        /// </summary>
        Task<IEnumerable<UserDTO>> GetUsersAsync([ValidateNever]int? brokerId);
        Task<UserDTO> GetUserAsync(int id);
        Task<UserDTO> UpdateUserAsync(UpdateUserRequest request);
        /// <summary>
        /// The password members return a bare Task, so any failure can reach the caller only as an
        /// exception.
        /// </summary>
        Task ChangePassword(ChangePasswordRequest request);
        Task SendResetPasswordLinkAsync(SendResetPasswordRequest request);
        Task CheckResetPasswordTokenAsync(CheckResetPasswordTokenRequest request);
        Task ResetPasswordAsync(ResetPasswordRequest request);

        /// <summary>
        /// Searches for users.
        /// </summary>
        /// <param name="name">String for searching in first name, last name and everything.</param>
        /// <param name="brokerId">Broker id.</param>
        Task<IEnumerable<UserDTO>> SearchUsers(string name = null, [ValidateNever]int? brokerId = null);

        /// <summary>
        /// Resending returns a single history item, while GetInvitationsAsync returns the whole
        /// history.
        /// </summary>
        Task<UserInvitationHistoryItemDTO> ResendInvitationAsync(int userId);
        Task<UserInvitationHistoryDTO> GetInvitationsAsync(int userId);
    }
}
