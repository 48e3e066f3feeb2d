namespace Melvanex.Domain.Aggregates.SpecialSymbolAgg
{
    /// <summary>
    /// Kinds of special symbol; the values match SpecialSymbolsDTO.
    /// </summary>
    public enum SymbolType
    {
        Currency = 1
    }
}
