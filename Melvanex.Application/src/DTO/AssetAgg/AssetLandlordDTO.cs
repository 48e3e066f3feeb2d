/*
 * Links one asset to one landlord by id, and has its own Id.
 */
namespace Melvanex.Application.DTO.AssetAgg
{
    public class AssetLandlordDTO
    {
        public int Id { get; set; }
        public int AssetId { get; set; }
        public int LandlordId { get; set; }
    }
}
