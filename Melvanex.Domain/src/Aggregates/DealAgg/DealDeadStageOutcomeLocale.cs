namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// The name of a dead-deal outcome in one locale; Id is the outcome id.
    /// </summary>
    public class DealDeadStageOutcomeLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Name { get; set; }
    }
}
