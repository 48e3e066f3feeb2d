/*
 * Gives a flat view of a floor: its number, order and description, plus the ids of its asset,
 * broker and asset object.
 */
namespace Melvanex.Application.DTO.FloorAgg
{
    public class FloorDTO
    {
        public int Id { get; set; }

        public string Number { get; set; }

        public int Order { get; set; }

        public string Description { get; set; }

        public int AssetId { get; set; }

        public int BrokerId { get; set; }

        public int AssetObjectId { get; set; }
    }
}
