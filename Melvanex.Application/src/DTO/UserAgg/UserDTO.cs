/*
 * Carrier for a user's stored fields plus an AvatarUrl derived from EnvSettings.WebRootUrl.
 */
using Melvanex.Infrastructure;

namespace Melvanex.Application.DTO.UserAgg
{
    public class UserDTO
    {
        public int Id { get; set; }

        public string Email { get; set; }

        public string DisplayName { get; set; }

        public int RoleId { get; set; }

        public int? BrokerId { get; set; }

        public UserStateDTO State { get; set; }

        public int LocaleId { get; set; }

        /// <summary>
        /// Adds a slash only when WebRootUrl lacks one, so "site" and "site/" both give
        /// "site/img/user.svg"; every user gets the same image.
        /// </summary>
        public string AvatarUrl => $"{(EnvSettings.WebRootUrl.EndsWith("/") ? EnvSettings.WebRootUrl : EnvSettings.WebRootUrl + "/")}img/user.svg";

        public string MobilePhone { get; set; }
    }
}
