namespace Melvanex.Domain.Aggregates.IndustryAgg
{
    /// <summary>
    /// The name of an industry in one locale; Id is the industry id.
    /// </summary>
    public class IndustryLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Display { get; set; }
    }
}
