/*
 * Carries the data for creating an asset, checked with data annotations, together with its
 * location, an optional image, asset objects and landlords. ToString yields a one-line address.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.AssetObjectAgg;
using Melvanex.Application.DTO.LocationAgg;
using Melvanex.DataAccess.ServiceAgents.File;

namespace Melvanex.Application.DTO.AssetAgg
{
    public class CreateAssetRequest
    {
        /// <summary>
        /// Range(1, 3) limits the state's underlying value to 1 through 3. Required adds nothing
        /// here, because an enum is never null.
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
        /// Range rejects 0 and negatives. Required alone would not, since an int is never null.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int BrokerId { get; set; }
        
        /// <summary>
        /// Follows the same rule as BrokerId.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int MarketId { get; set; }

        public UpdateLocationDTO Location { get; set; } = new UpdateLocationDTO();
        
        public ImageFile Image { get; set; }

        public IEnumerable<CreateAssetObjectRequest> AssetObjects { get; set; }

        public IEnumerable<AssetLandlordDTO> Landlords { get; set; }

        /// <summary>
        /// When Location is set, returns "Address: " followed by the country id, city, street,
        /// street address and post code, separated by spaces. When Location is null, returns an
        /// empty string.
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
