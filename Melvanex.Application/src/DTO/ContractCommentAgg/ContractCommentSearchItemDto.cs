/*
 * Comment row for search results: the comment DTO minus its Id and MasterContractId, with the same
 * computed, user-independent avatar URL.
 */
using System;
using Melvanex.Infrastructure;

namespace Melvanex.Application.DTO.ContractCommentAgg
{
    public class ContractCommentSearchItemDto
    {
        public int UserId { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// Same rule as the full comment DTO: a trailing slash is added only if the root lacks one,
        /// then img/user.svg is appended.
        /// </summary>
        public string UserAvatarUrl
        {
            get
            {
                return $"{(EnvSettings.WebRootUrl.EndsWith("/") ? EnvSettings.WebRootUrl : (EnvSettings.WebRootUrl + "/"))}img/user.svg";
            }
        }

        public DateTime CreatedAt { get; set; }
        public string Text { get; set; }
    }
}
