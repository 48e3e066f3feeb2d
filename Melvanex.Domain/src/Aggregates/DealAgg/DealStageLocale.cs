namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// The name of a deal stage in one locale; Id is the stage id.
    /// </summary>
    public class DealStageLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Name { get; set; }
    }
}
