/*
 * Holds one deal as stored and as read back: its keys, pipeline dates, requested area, and the
 * related client, lead user, contract, dead-stage details, options, representatives and latest
 * journal change and comment. It has no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Aggregates.RepresentativeAgg;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A client's search for space, moving through the deal stages until it is executed as a
    /// master contract or marked dead. The LastSet*StageAt dates record when it last entered each
    /// stage.
    /// </summary>
    public class Deal : IBrokerSpecific
    {
        public int Id { get; set; }

        /// <summary>
        /// Not nullable, unlike Contract.BrokerId, so every deal names a broker; this property also
        /// serves as IBrokerSpecific.BrokerId.
        /// </summary>
        public int BrokerId { get; set; }

        public int ClientId { get; set; }

        public int DealTypeId { get; set; }

        /// <summary>
        /// Stage id from DealStages; 5 (DealStageType.Dead) has no DealStages name.
        /// </summary>
        public int DealStageId { get; set; }

        public int? LeadUserId { get; set; }

        public int? MasterContractId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime DateCreated { get; set; }

        /// <summary>
        /// DateExecuted and DateDead are nullable because a deal reaches at most one of these two
        /// end stages.
        /// </summary>
        public DateTime? DateExecuted { get; set; }

        public DateTime? DateDead { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// All three area fields are nullable, so a deal may state none of them.
        /// </summary>
        public decimal? RentableAreaDiscrete { get; set; }

        public decimal? RentableAreaMin { get; set; }

        public decimal? RentableAreaMax { get; set; }

        public DateTime? LastSetInquiryStageAt { get; set; }

        public DateTime? LastSetViewingStageAt { get; set; }

        public DateTime? LastSetNegotiatingStageAt { get; set; }

        public DateTime? LastSetUnderOfferStageAt { get; set; }

        public DateTime? LastSetExecutedStageAt { get; set; }

        public string ClientName { get; set; }

        public string Industry { get; set; }

        public Client Client { get; set; }

        public User LeadUser { get; set; }

        public MasterContract MasterContract { get; set; }

        public DealDeadStageInformation DeadStageInformation { get; set; }

        /// <summary>
        /// Options nest three levels: option, then building (DealOptionObject), then space
        /// (DealOptionSpace).
        /// </summary>
        public IEnumerable<DealOption> Options { get; set; }

        public IEnumerable<Representative> Representatives { get; set; }

        /// <summary>
        /// Numbers of the spaces the deal's options name.
        /// </summary>
        public IEnumerable<string> Spaces { get; set; }

        public ChangeSearchItem LastChange { get; set; }

        public DealCommentSearchItem LastComment { get; set; }
    }
}
