/*
 * Carries one contract comment for display, tying it to a master contract and its author.
 * UserAvatarUrl is computed on every read rather than stored, and it always points at the same
 * shared user image.
 */
using System;
using Melvanex.Infrastructure;

namespace Melvanex.Application.DTO.ContractCommentAgg
{
    public class ContractCommentDto
    {
        public int Id { get; set; }
        public int MasterContractId { get; set; }
        public int UserId { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Adds a slash to EnvSettings.WebRootUrl only when it lacks one, so a root of /app and one
        /// of /app/ both give /app/img/user.svg; the result never depends on UserId.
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
