namespace Melvanex.Domain.Aggregates.RolloverAgg
{
    /// <summary>
    /// Leased area whose contracts expire within one period; Label names the period.
    /// </summary>
    public class RolloverItem
    {
        public string Label { get; set; }

        public decimal Data { get; set; }

        public int TotalContractsCount { get; set; }
    }
}
