namespace Melvanex.Domain.Aggregates.LocaleAgg
{
    /// <summary>
    /// The name of a locale as written in another locale (InLocaleId).
    /// </summary>
    public class LocalizedLocale
    {
        public int Id { get; set; }

        public int InLocaleId { get; set; }

        public string LanguageCode { get; set; }

        public string LocaleName { get; set; }
    }
}
