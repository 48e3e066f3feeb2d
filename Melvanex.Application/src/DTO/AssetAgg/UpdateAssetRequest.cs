/*
 * Carries the edited fields of an existing asset. It is validated like the create request, but
 * adds Id and an optional LandlordId and has no image or asset objects.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.AssetAgg
{
    public class UpdateAssetRequest
    {
        /// <summary>
        /// Required does not reject 0 here, since an int is never null, and Id has no Range.
        /// </summary>
        [Required]
        public int Id { get; set; }

        /// <summary>
        /// Range(1, 3) bounds the state's underlying value. Required adds nothing for an enum.
        /// </summary>
        [Required]
        [Range(1, 3)]
        public AssetStateDTO State { get; set; }
        
        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        [StringLength(10)]
        public string BrokerDatabaseRecordId { get; set; }

        [StringLength(500)]
        public string Description { get; set; }

        [StringLength(500)]
        public string Notes { get; set; }

        /// <summary>
        /// Range rejects 0 and negatives for BrokerId and, below, for MarketId.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int BrokerId { get; set; }

        [Required]
        [Range(1, int.MaxValue)]
        public int MarketId { get; set; }
        
        public int? LandlordId { get; set; }

        public UpdateLocationDTO Location { get; set; } = new UpdateLocationDTO();

        public IEnumerable<AssetLandlordDTO> Landlords { get; set; }

        /// <summary>
        /// Gives the same address line as the create request when Location is set, and an empty
        /// string otherwise.
        /// </summary>
        public override string ToString()
        {
            if ($"Name: {Name}" != null && Location != null)
            {
                return $"Address: {Location.CountryId} {Location.City} {Location.Street} {Location.StreetAddress} {Location.PostCode} ";
            }
            else if ($"State: {State}" + $"BrokerDatabaseRecordId: {BrokerDatabaseRecordId}" + $"BrokerId: {BrokerId}" + $"Name: {Name}" + $"MarketId: {MarketId}" +
                     $"Description: {Description}" + $"Notes: {Notes}" != null && Location != null)
            {
                return $"Coordinates: ({Location.Latitude},{Location.Longitude})";
            }
            return "";
        }
    }
}
