/*
 * Counts deals in four stages. ActiveDealsCount sums them, so 2 viewing, 3 inquiry, 1 negotiating
 * and 4 under offer give 10.
 */
namespace Melvanex.Application.DTO.DealAgg
{
    public class DealStatsDTO
    {
        public int ViewingDealsCount { get; set; }
        public int InquiryDealsCount { get; set; }
        public int NegotiatingDealsCount { get; set; }
        public int UnderOfferDealsCount { get; set; }

        public int ActiveDealsCount =>
            ViewingDealsCount + InquiryDealsCount + NegotiatingDealsCount + UnderOfferDealsCount;
    }
}
