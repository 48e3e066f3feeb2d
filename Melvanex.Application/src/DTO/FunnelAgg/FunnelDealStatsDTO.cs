/*
 * Holds a count and an integer percentage for each funnel stage: inquiry, viewing, negotiating,
 * under offer and executed. Nothing here computes or checks the percentages.
 */
namespace Melvanex.Application.DTO.FunnelAgg
{
    public class FunnelDealStatsDTO
    {
        public int InquiryPercent { get; set; }
        public int ViewingPercent { get; set; }
        public int NegotiatingPercent { get; set; }
        public int ExecutedPercent { get; set; }
        public int InquiryCount { get; set; }
        public int ViewingCount { get; set; }
        public int NegotiatingCount { get; set; }
        public int ExecutedCount { get; set; }
        public int UnderOfferCount { get; set; }
        public int UnderOfferPercent { get; set; }
    }
}
