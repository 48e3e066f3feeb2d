using Melvanex.Domain.Aggregates.MarketAgg;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A market the deal's client searches in.
    /// </summary>
    public class DealMarket
    {
        public int DealId { get; set; }

        public int MarketId { get; set; }

        public Market Market { get; set; }
    }
}
