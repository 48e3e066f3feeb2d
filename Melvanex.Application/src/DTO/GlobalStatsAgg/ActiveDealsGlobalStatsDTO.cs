/*
 * Groups StatsItemDTO area and count figures for active deals by stage, for new and renewal deals,
 * and in total.
 */
namespace Melvanex.Application.DTO.GlobalStatsAgg
{
    public class ActiveDealsGlobalStatsDTO
    {
        public StatsItemDTO Inquiry { get; set; }
        public StatsItemDTO Viewing { get; set; }
        public StatsItemDTO Negotiation { get; set; }
        public StatsItemDTO UnderOffer { get; set; }
        public StatsItemDTO NewDeals { get; set; }
        public StatsItemDTO RenewalDeals { get; set; }
        public StatsItemDTO Total { get; set; }
    }
}
