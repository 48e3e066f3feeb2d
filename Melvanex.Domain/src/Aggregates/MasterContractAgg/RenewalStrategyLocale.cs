namespace Melvanex.Domain.Aggregates.MasterContractAgg
{
    /// <summary>
    /// The name of a renewal strategy in one locale; Id is the strategy id.
    /// </summary>
    public class RenewalStrategyLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Name { get; set; }
    }
}
