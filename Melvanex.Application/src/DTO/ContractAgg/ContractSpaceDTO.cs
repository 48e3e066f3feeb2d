using Melvanex.Application.DTO.AssetObjectAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.FloorAgg;
using Melvanex.Application.DTO.LocationAgg;
using Melvanex.Application.DTO.MarketAgg;
using Melvanex.Application.DTO.RepresentativeAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary>
    /// Space within a contract, with rent and cost figures and optional loaded AssetObject and
    /// Floor.
    /// </summary>
    public class ContractSpaceDTO
    {
        /// <summary>
        /// Gets or sets Space Id.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets Space Number.
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// Gets or sets tower id.
        /// </summary>
        public int TowerId { get; set; }
        /// <summary>
        /// Gets or sets tower name.
        /// </summary>
        public string TowerName { get; set; }
        /// <summary>
        /// Gets or sets Asset Object Id associated with the space.
        /// </summary>
        public int AssetObjectId { get; set; }
        /// <summary>
        /// Gets or sets floor id.
        /// </summary>
        public int FloorId { get; set; }
        /// <summary>
        /// Gets or sets rantable area.
        /// </summary>
        public decimal RentableArea { get; set; }
        /// <summary>
        /// Gets or sets location.
        /// </summary>
        public Location Location { get; set; }
        /// <summary>
        /// Gets or sets vat costs.
        /// </summary>
        public decimal VATCost { get; set; }
        /// <summary>
        /// Gets or sets additional costs.
        /// </summary>
        public decimal AdditionalCost { get; set; }
        /// <summary>
        /// Net rent for the space, kept apart from VAT and additional costs.
        /// </summary>
        public decimal NetRent { get; set; }
        /// <summary>
        /// Gets or sets In Place Rent per sqm.
        /// </summary>
        public decimal InPlaceRent { get; set; }

        /// <summary>
        /// Navigation objects may be null when not loaded; the flat ids above are always set.
        /// </summary>
        public AssetObjectDTO AssetObject { get; set; }
        public FloorDTO Floor { get; set; }

        /// <summary>
        /// Asset name copied for display so AssetObject need not be loaded.
        /// </summary>
        public string AssetName { get; set; }
    }
}
