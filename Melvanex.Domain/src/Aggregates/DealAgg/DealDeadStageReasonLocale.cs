namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// The name of a dead-deal reason in one locale; Id is the reason id.
    /// </summary>
    public class DealDeadStageReasonLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Name { get; set; }
    }
}
