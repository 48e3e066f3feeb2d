/*
 * Presents one deal comment with its author's id and name, its creation time and text, and an
 * avatar URL that is computed each time it is read.
 */
using System;
using FastMapper;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Infrastructure;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealCommentDTO
    {
        public int Id { get; set; }

        public int UserId { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Joins EnvSettings.WebRootUrl and img/user.svg with exactly one slash, so a root of "a"
        /// or "a/" both give "a/img/user.svg". The result is the same for every user, and
        /// WebRootUrl must be non-null.
        /// </summary>
        public string UserAvatarUrl => $"{(EnvSettings.WebRootUrl.EndsWith("/") ? EnvSettings.WebRootUrl : EnvSettings.WebRootUrl + "/")}img/user.svg";

        public DateTime CreatedAt { get; set; }

        public string Text { get; set; }
    }
}
