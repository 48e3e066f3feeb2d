/*
 * Carries a deal's core data: client, start and creation dates, stage, requested area, execution
 * and dead dates, lead user and the linked master contract.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.MasterContractAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealDTO
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DateCreated { get; set; }
        public int DealStageId { get; set; }
        //area
        public decimal? RentableAreaDiscrete { get; set; }
        public decimal? RentableAreaMin { get; set; }
        public decimal? RentableAreaMax { get; set; }
        //dates
        public DateTime? DateExecuted { get; set; }
        public DateTime? DateDead { get; set; }
        /// <summary>
        /// Derived from DateDead alone: a deal with DateDead set counts as dead even when
        /// DateExecuted also has a value.
        /// </summary>
        public bool IsDead => DateDead.HasValue;
        public int? LeadUserId { get; set; }
        public MasterContractDTO MasterContract { get; set; }
    }
}
