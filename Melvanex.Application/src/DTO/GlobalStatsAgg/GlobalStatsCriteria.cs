/*
 * Filters global statistics by an optional broker id and by lists of assets, cities and markets.
 */
namespace Melvanex.Application.DTO.GlobalStatsAgg
{
    public class GlobalStatsCriteria
    {
        public int? BrokerId { get; set; }

        public int[] AssetIds { get; set; }

        public string[] Cities { get; set; }

        public int[] MarketIds { get; set; }
    }
}
