/*
 * Space shapes in two layers: core identity, type, area and placement, then marketing text, notes
 * and asking prices. SpaceDTO's ToString renders a labelled, space-separated summary.
 */
namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceBaseDTO
    {
        public int Id { get; set; }

        public string Number { get; set; }

        public int Type { get; set; }

        public decimal RentableArea { get; set; }

        public int AssetId { get; set; }
        public int AssetObjectId { get; set; }

        public int FloorId { get; set; }
    }

    public class SpaceDTO : SpaceBaseDTO
    {
        public string MarketingDescription { get; set; }
        public string Notes { get; set; }
        public decimal? MinAskingPrice { get; set; }
        public decimal? MaxAskingPrice { get; set; }

        /// <summary>
        /// Omits MarketingDescription, Notes and AssetObjectId; null asking prices render as empty
        /// after their labels.
        /// </summary>
        public override string ToString()
        {
            var message = $"Id: {Id} ";
            message += $"Number: {Number} ";
            message += $"Type: {Type} ";
            message += $"RentableArea: {RentableArea} ";
            message += $"FloorId: {FloorId} ";
            message += $"AssetId: {AssetId} ";
            message += $"MinAskingPrice: {MinAskingPrice} ";
            message += $"MaxAskingPrice: {MaxAskingPrice} ";
            return message;
        }
    }
}
