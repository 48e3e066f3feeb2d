/*
 * Holds edits to a deal's details. They are validated by data annotations, including a custom rule
 * that compares the maximum area with the minimum. ToString renders the request as one string, and
 * the market and space type ids are joined with commas.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.CustomValidation;

namespace Melvanex.Application.DTO.DealAgg
{
    public class UpdateDealDetailsRequest
    {
        [Required]
        [Range(1, int.MaxValue)]
        public int Id { get; set; }
        [Required]
        [Range(1, int.MaxValue)]
        public int ClientId { get; set; }
        [Required]
        public DateTime StartDate { get; set; }
        //area
        public decimal? RentableAreaDiscrete { get; set; }
        public decimal? RentableAreaMin { get; set; }
        /// <summary>
        /// DecimalGreaterThan names RentableAreaMin as the property to compare against and gives
        /// the error message shown when the check fails.
        /// </summary>
        [DecimalGreaterThan("RentableAreaMin", "Maximum rentable area should be greater than Minimum rentable area")]
        public decimal? RentableAreaMax { get; set; }
        //checkboxes
        [Required]
        public IEnumerable<int> Markets { get; set; }
        [Required]
        public IEnumerable<int> SpaceTypes { get; set; }
        [Required]
        public int DealTypeId { get; set; }
        //dates
        public DateTime? DateExecuted { get; set; }
        public DateTime? DateDead { get; set; }

        public int? LeadUserId { get; set; }

        /// <summary>
        /// string.Join needs Markets and SpaceTypes to be non-null and joins each with commas, so
        /// markets 1 and 3 print as "Markets: 1,3 ". The Id is not included.
        /// </summary>
        public override string ToString()
        {
            return $"ClientId: {ClientId} " +
                   $"StartDate: {StartDate} " +
                   $"RentableAreaDiscrete: {RentableAreaDiscrete} " +
                   $"RentableAreaMin: {RentableAreaMin} " +
                   $"RentableAreaMax: {RentableAreaMax} " +
                   $"Markets: {string.Join(",", Markets)} " +
                   $"SpaceTypes: {string.Join(",", SpaceTypes)} " +
                   $"Representatives: {string.Join(",", SpaceTypes)} " +
                   $"DealTypeId: {DealTypeId}";
        }
    }
}
