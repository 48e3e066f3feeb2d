namespace Melvanex.Domain.Aggregates.ContractAgg
{
    /// <summary>
    /// Leased area of the contracts found by a search, in total and by how soon they expire.
    /// </summary>
    public class ContractStats
    {
        public decimal TotalAreaActiveContract { get; set; }

        public decimal TotalAreaExpiresInOneMonth { get; set; }

        public decimal TotalAreaExpiresInThreeMonth { get; set; }

        public decimal TotalAreaExpiresInSixMonth { get; set; }

        public decimal TotalAreaExpiresInOneYear { get; set; }

        public int TotalItemsCount { get; set; }
    }
}
