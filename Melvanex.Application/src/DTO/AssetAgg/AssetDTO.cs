/*
 * Carries asset data for reading, including broker, market, landlords and a nested location.
 * Location starts as an empty LocationDTO, so it is non-null unless replaced.
 */
using System.Collections.Generic;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.AssetAgg
{
    public class AssetDTO
    {
        public int Id { get; set; }
        public AssetStateDTO State { get; set; }
        public string Name { get; set; }
        public string BrokerDatabaseRecordId { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public string MainImageUrl { get; set; }
        public string MainImageContentType { get; set; }
        public int BrokerId { get; set; }
        public string BrokerName { get; set; }
        public decimal TotalRentableArea { get; set; }
        public decimal Occupancy { get; set; }
        /// <summary>
        /// Computed from the two stored values and never set. For example, area 1000 with occupancy
        /// 750 gives 250. The result goes negative if occupancy exceeds area.
        /// </summary>
        public decimal Vacancy => TotalRentableArea - Occupancy;
        public int MarketId { get; set; }
        public IEnumerable<AssetLandlordDTO> Landlords { get; set; }

        //Related aggregate DTO
        public LocationDTO Location { get; set; } = new LocationDTO();
    }
}
