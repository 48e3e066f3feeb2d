/*
 * Pairs a deal id and client name with a deal history entry.
 */
namespace Melvanex.Application.DTO.DealAgg
{
    public class RecentDealItemDTO
    {
        public int Id { get; set; }
        public string ClientName { get; set; }
        public DealHistoryDTO History { get; set; }
    }
}
