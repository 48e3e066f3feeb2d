/*
 * Adds asset name, address, market, city and asset id filters to the inherited search criteria.
 */
namespace Melvanex.Application.DTO.AssetAgg
{
    public class AssetSearchCriteriaDTO : SearchCriteriaDTO
    {
        public string AssetName { get; set; }

        public string AssetAddress { get; set; }

        public int[] Markets { get; set; }

        public string[] Cities { get; set; }

        public int[] AssetIds { get; set; }
    }
}
