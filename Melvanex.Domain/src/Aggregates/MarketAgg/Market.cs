namespace Melvanex.Domain.Aggregates.MarketAgg
{
    /// <summary>
    /// A market (region) that assets lie in and clients search in.
    /// </summary>
    public class Market
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
