/*
 * Extends AssetObjectDTO with the asset's name and the object's floors, and can be built from a
 * plain AssetObjectDTO.
 */
using System.Collections.Generic;
using System.Linq;
using Melvanex.Application.DTO.FloorAgg;

namespace Melvanex.Application.DTO.AssetObjectAgg
{
    public class FullAssetObjectDTO : AssetObjectDTO
    {
        /// <summary>
        /// Parameterless constructor, needed for mappers that create the object first.
        /// </summary>
        public FullAssetObjectDTO()
        {
        }

        /// <summary>
        /// Copies fields one by one, writing location values into this object's own Location, which
        /// must already exist. assetObjectDTO and its Location must be non-null. AssetName and
        /// Floors are not copied.
        /// </summary>
        public FullAssetObjectDTO(AssetObjectDTO assetObjectDTO)
        {
            Id                      = assetObjectDTO.Id;
            Name                    = assetObjectDTO.Name;
            IsDisplayOnStackingPlan = assetObjectDTO.IsDisplayOnStackingPlan;
            AssetId                 = assetObjectDTO.AssetId;
            BrokerId                = assetObjectDTO.BrokerId;
            Location.City           = assetObjectDTO.Location.City;
            Location.CountryId      = assetObjectDTO.Location.CountryId;
            Location.Street         = assetObjectDTO.Location.Street;
            Location.StreetAddress  = assetObjectDTO.Location.StreetAddress;
            Location.PostCode       = assetObjectDTO.Location.PostCode;
            Location.Latitude       = assetObjectDTO.Location.Latitude;
            Location.Longitude      = assetObjectDTO.Location.Longitude;
        }

        public string AssetName { get; set; }

        /// <summary>
        /// Starts empty, so callers can enumerate it without a null check.
        /// </summary>
        public IEnumerable<FloorDTO> Floors { get; set; } = Enumerable.Empty<FloorDTO>();
    }
}
