/*
 * Validated input for creating a space within an asset and floor. Annotations bound the text
 * lengths and type, and custom attributes check the optional asking prices are positive and that
 * the maximum exceeds the minimum. ToString renders the fields as one labelled line.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.CustomValidation;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class CreateSpaceRequest
    {
        /// <summary>
        /// Rejects null, empty or whitespace-only numbers; at most 20 characters.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(20)]
        public string Number { get; set; }

        /// <summary>
        /// Required cannot reject an int, so an omitted Type binds as 0 and fails only the 1 to 11
        /// range.
        /// </summary>
        [Required]
        [Range(1, 11)]
        public int Type { get; set; }

        /// <summary>
        /// Required has no effect on a non-nullable decimal; an omitted area binds as 0 and passes.
        /// </summary>
        [Required]
        public decimal RentableArea { get; set; }

        [StringLength(500)]
        public string MarketingDescription { get; set; }

        [StringLength(500)]
        public string Notes { get; set; }

        [PositiveDecimal(ErrorMessage = "Minimum asking price should be greater than 0")]
        public decimal? MinAskingPrice { get; set; }
        /// <summary>
        /// Both custom checks receive the value; the comparison attribute is given the sibling name
        /// MinAskingPrice to read.
        /// </summary>
        [PositiveDecimal(ErrorMessage = "Maximum asking price should be greater than 0")]
        [DecimalGreaterThan("MinAskingPrice", "Maximum asking price has to be greater than Minimum asking price")]
        public decimal? MaxAskingPrice { get; set; }

        [Required]
        public int AssetObjectId { get; set; }

        [Required]
        public int FloorId { get; set; }

        /// <summary>
        /// Required never rejects a bool, so an omitted flag binds as false.
        /// </summary>
        [Required]
        public bool IsAvailable { get; set; }
        public DateTime? AvailabilityDate { get; set; }
        public DateTime? InitialVacantSince { get; set; }

        public override string ToString()
        {
            var message = $"Number: {Number} ";
            message += $"Floor Id: {FloorId}";
            message += $"Asset Object Id: {AssetObjectId}";
            message += $"Type: {Type} ";
            message += $"RentableArea: {RentableArea} ";
            message += $"MarketingDescription: {MarketingDescription} ";
            message += $"Notes: {Notes} ";
            message += $"MinAskingPrice: {MinAskingPrice} ";
            message += $"MaxAskingPrice: {MaxAskingPrice} ";
            message += $"IsAvailable: {IsAvailable} ";
            message += $"AvailabiltyDate: {AvailabilityDate} ";
            message += $"InitialVacantSince: {InitialVacantSince}";
            return message;
        }
    }
}
