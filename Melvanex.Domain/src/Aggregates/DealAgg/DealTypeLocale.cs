namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// The name of a deal type in one locale; Id is the deal type id.
    /// </summary>
    public class DealTypeLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Name { get; set; }
    }
}
