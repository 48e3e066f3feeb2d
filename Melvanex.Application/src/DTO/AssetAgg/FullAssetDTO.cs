/*
 * Extends AssetDTO with the asset's objects, floors and spaces, and can be built from a plain
 * AssetDTO by copying its fields.
 */
using System.Collections.Generic;
using System.Linq;
using Melvanex.Application.DTO.AssetObjectAgg;
using Melvanex.Application.DTO.FloorAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Application.DTO.AssetAgg
{
    public class FullAssetDTO : AssetDTO
    {
        public FullAssetDTO()
        {
        }
        
        /// <summary>
        /// Copies each field by hand, so a property added to AssetDTO is not carried over unless it
        /// is added here too. Location values go into this object's own new Location, while
        /// Landlords shares the source's sequence. assetDto and its Location must be non-null.
        /// </summary>
        public FullAssetDTO(AssetDTO assetDto)
        {
            BrokerId = assetDto.BrokerId;
            BrokerDatabaseRecordId = assetDto.BrokerDatabaseRecordId;
            Location.StreetAddress = assetDto.Location.StreetAddress;
            Location.City = assetDto.Location.City;
            Location.CountryId = assetDto.Location.CountryId;
            Description = assetDto.Description;
            Id = assetDto.Id;
            MainImageUrl = assetDto.MainImageUrl;
            MainImageContentType = assetDto.MainImageContentType;
            Name = assetDto.Name;
            Notes = assetDto.Notes;
            State = assetDto.State;
            Location.Street = assetDto.Location.Street;
            TotalRentableArea = assetDto.TotalRentableArea;
            Location.PostCode = assetDto.Location.PostCode;
            Occupancy = assetDto.Occupancy;
            MarketId = assetDto.MarketId;
            Location.Latitude = assetDto.Location.Latitude;
            Location.Longitude = assetDto.Location.Longitude;
            Landlords = assetDto.Landlords;
        }
        
        /// <summary>
        /// Objects, Floors and Spaces start empty and are not filled by the copy constructor.
        /// </summary>
        public IEnumerable<AssetObjectDTO>      Objects { get; set; } = Enumerable.Empty<AssetObjectDTO>();
        public IEnumerable<FloorDTO>            Floors  { get; set; } = Enumerable.Empty<FloorDTO>();
        public IEnumerable<SpaceDTO>            Spaces  { get; set; } = Enumerable.Empty<SpaceDTO>();

    }
}
