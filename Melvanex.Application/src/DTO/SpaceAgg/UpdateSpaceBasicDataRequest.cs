/*
 * Validated input for updating a space's type, area, asking prices and availability. It follows
 * the same annotation rules as creation, and ToString lists the identifiers and pricing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.CustomValidation;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class UpdateSpaceBasicDataRequest
    {
        public int Id { get; set; }

        public int AssetId { get; set; }

        /// <summary>
        /// An omitted Type binds as 0 and fails the 1 to 11 range, since Required cannot reject an
        /// int.
        /// </summary>
        [Required]
        [Range(1, 11)]
        public int Type { get; set; }

        [Required]
        public decimal RentableArea { get; set; }

        [PositiveDecimal(ErrorMessage = "Minimum asking price should be greater than 0")]
        public decimal? MinAskingPrice { get; set; }
        /// <summary>
        /// The comparison attribute reads the sibling MinAskingPrice named in its first argument.
        /// </summary>
        [PositiveDecimal(ErrorMessage = "Maximum asking price should be greater than 0")]
        [DecimalGreaterThan("MinAskingPrice", "Maximum asking price has to be greater than Minimum asking price")]
        public decimal? MaxAskingPrice { get; set; }

        [Required]
        public bool IsAvailable { get; set; }
        public DateTime? AvailabilityDate { get; set; }
        public DateTime? InitialVacantSince { get; set; }

        /// <summary>
        /// IsAvailable and AvailabilityDate are not written out; labels for AssetId and Id run
        /// together without a separator.
        /// </summary>
        public override string ToString()
        {
            var message = $"AssetId: {AssetId}";
            message += $"Id: {Id}";
            message += $"Type: {Type} ";
            message += $"RentableArea: {RentableArea} ";
            message += $"MinAskingPrice: {MinAskingPrice} ";
            message += $"MaxAskingPrice: {MaxAskingPrice} ";
            message += $"InitialVacantSince: {InitialVacantSince}";
            return message;
        }
    }
}
