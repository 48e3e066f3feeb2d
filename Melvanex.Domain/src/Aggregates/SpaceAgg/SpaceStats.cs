namespace Melvanex.Domain.Aggregates.SpaceAgg
{
    /// <summary>
    /// Area of the spaces found by a search: vacant, occupied, and by how soon leases expire.
    /// </summary>
    public class SpaceStats
    {
        public decimal TotalSpacesArea { get; set; }

        public decimal TotalVacantSpacesArea { get; set; }

        public decimal TotalOccupiedSpacesArea { get; set; }

        public decimal ExpiresInOneMonthArea { get; set; }

        public decimal ExpiresInThreeMonthArea { get; set; }

        public decimal ExpiresInSixMonthArea { get; set; }

        public decimal ExpiresInOneYearArea { get; set; }

        public int TotalItemsCount { get; set; }
    }
}
