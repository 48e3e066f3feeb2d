/*
 * Reports why a deal was marked dead: the outcome and the reason, each as an id with its text,
 * free-form notes, the user who recorded it and when.
 */
using System;
using Melvanex.Domain.Aggregates.DealAgg;
using FastMapper;
using Melvanex.Infrastructure;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealDeadStageInformationDTO
    {
        public int DealId { get; set; }

        public int OutcomeId { get; set; }

        public string Outcome { get; set; }

        public int ReasonId { get; set; }

        public string Reason { get; set; }

        public string Notes { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }
        /// <summary>
        /// Built the same way as the comment avatar, with one slash between the web root and
        /// img/user.svg, and the same for every user.
        /// </summary>
        public string UserAvatarUrl => $"{(EnvSettings.WebRootUrl.EndsWith("/") ? EnvSettings.WebRootUrl : EnvSettings.WebRootUrl + "/")}img/user.svg";

        public DateTime TimeStamp { get; set; }
    }
}
