namespace Melvanex.Domain.Aggregates.LocaleAgg
{
    /// <summary>
    /// Locale ids.
    /// </summary>
    public enum Locales
    {
        English = 1,
        German = 2
    }
}
