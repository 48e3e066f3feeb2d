using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.AssetObjectAgg
{
    /// <summary>
    /// Asset object; Location starts as an empty object.
    /// </summary>
    public class AssetObjectDTO
    {
        public int Id { get; set; }
        /// <summary>
        /// To display info(name) in ui
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// To understand if user is able to assign space to this assetObject
        /// </summary>
        public bool IsDisplayOnStackingPlan { get; set; }
        //foreign keys
        public int AssetId { get; set; }
        /// <summary>
        /// Owning broker id.
        /// </summary>
        public int BrokerId { get; set; }
        public LocationDTO Location { get; set; } = new LocationDTO();
    }
}
