/*
 * Holds the input for creating a deal, checked by data annotations: a client, a start date,
 * rentable area as a single figure or a min–max range, lists of market, space type and
 * representative ids, a deal type, and optional attachments, options and lead user. ToString
 * renders the scalar fields and the three id lists as one line of text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Melvanex.Application.CustomValidation;

namespace Melvanex.Application.DTO.DealAgg
{
    public class CreateDealRequest
    {
        /// <summary>
        /// An omitted ClientId binds as 0, and the range then rejects it.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int ClientId { get; set; }

        [Required]
        public DateTime StartDate { get; set; }

        public decimal? RentableAreaDiscrete { get; set; }

        public decimal? RentableAreaMin { get; set; }

        /// <summary>
        /// The custom attribute is given the name of the RentableAreaMin property and the message
        /// it should report, which ties this value to the minimum.
        /// </summary>
        [DecimalGreaterThan("RentableAreaMin", "Maximum rentable area should be greater than Minimum rentable area")]
        public decimal? RentableAreaMax { get; set; }

        [Required]
        public IEnumerable<int> Markets { get; set; }

        [Required]
        public IEnumerable<int> SpaceTypes { get; set; }

        public IEnumerable<CreateDealAttachmentDTO> Attachments { get; set; }

        public IEnumerable<DealOptionDTO> Options { get; set; }

        [Required]
        public IEnumerable<int> Representatives { get; set; }

        [Required]
        public int DealTypeId { get; set; }

        public int? LeadUserId { get; set; }

        /// <summary>
        /// string.Join is called on Markets, SpaceTypes and Representatives, so each must be
        /// non-null; the Required checks ensure this once validation has run. Attachments, Options
        /// and LeadUserId are left out of the text. For example, markets 3 and 7 print as "Markets:
        /// 3,7".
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
                $"Representatives: {string.Join(",", Representatives)} " +
                $"DealTypeId: {DealTypeId}";
        }
    }
}
