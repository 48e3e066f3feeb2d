namespace Melvanex.Domain.Aggregates.SpecialSymbolAgg
{
    /// <summary>
    /// A symbol a broker shows, such as its currency sign.
    /// </summary>
    public class SpecialSymbol
    {
        public int Id { get; set; }

        public int BrokerId { get; set; }

        public int SymbolTypeId { get; set; }

        public string Value { get; set; }
    }
}
