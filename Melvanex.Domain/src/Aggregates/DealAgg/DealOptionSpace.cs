namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A space offered within a building of a deal option.
    /// </summary>
    public class DealOptionSpace
    {
        public int Id { get; set; }

        public int DealOptionObjectId { get; set; }

        public int SpaceId { get; set; }

        public string Name { get; set; }

        public string TextNumber { get; set; }

        public int NumericNumber { get; set; }

        public decimal RentableArea { get; set; }
    }
}
