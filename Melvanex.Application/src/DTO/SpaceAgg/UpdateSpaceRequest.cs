/*
 * Holds the input for editing a space, checked by data annotations: its number, type, area, text
 * fields, asking price range, placement on an asset object and floor, availability and vacancy
 * dates. ToString lists every field on one line.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.CustomValidation;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class UpdateSpaceRequest
    {
        [Required(AllowEmptyStrings = false)]
        [StringLength(20)]
        public string Number { get; set; }

        /// <summary>
        /// Type must lie between 1 and 11 inclusive, so 0 or 12 fails validation.
        /// </summary>
        [Required]
        [Range(1, 11)]
        public int Type { get; set; }

        [Required]
        public decimal RentableArea { get; set; }

        [StringLength(500)]
        public string MarketingDescription { get; set; }

        [StringLength(500)]
        public string Notes { get; set; }

        [PositiveDecimal(ErrorMessage = "Minimum asking price should be greater than 0")]
        public decimal? MinAskingPrice { get; set; }

        /// <summary>
        /// Both custom checks apply here: the maximum must pass PositiveDecimal and the
        /// DecimalGreaterThan check that is named against MinAskingPrice.
        /// </summary>
        [PositiveDecimal(ErrorMessage = "Maximum asking price should be greater than 0")]
        [DecimalGreaterThan("MinAskingPrice", "Maximum asking price has to be greater than Minimum asking price")]
        public decimal? MaxAskingPrice { get; set; }


        [Required]
        public int AssetObjectId { get; set; }

        [Required]
        public int FloorId { get; set; }

        [Required]
        public bool IsAvailable { get; set; }

        /// <summary>
        /// AvailabilityDate and InitialVacantSince are optional, and nothing here ties either of
        /// them to IsAvailable.
        /// </summary>
        public DateTime? AvailabilityDate { get; set; }

        public DateTime? InitialVacantSince { get; set; }

        public override string ToString()
        {
            return $"Number: {Number} " +
                $"Floor Id: {FloorId} " +
                $"Asset Object Id: {AssetObjectId} " +
                $"Type: {Type} " +
                $"RentableArea: {RentableArea} " +
                $"MarketingDescription: {MarketingDescription} " +
                $"Notes: {Notes} " +
                $"MinAskingPrice: {MinAskingPrice} " +
                $"MaxAskingPrice: {MaxAskingPrice} " +
                $"IsAvailable: {IsAvailable} " +
                $"AvailabiltyDate: {AvailabilityDate} " +
                $"InitialVacantSince: {InitialVacantSince}";

        }
    }
}
