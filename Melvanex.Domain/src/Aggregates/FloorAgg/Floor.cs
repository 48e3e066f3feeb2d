namespace Melvanex.Domain.Aggregates.FloorAgg
{
    /// <summary>
    /// A floor of a building; Order sorts the floors from the bottom up.
    /// </summary>
    public class Floor
    {
        public int Id { get; set; }

        public int AssetId { get; set; }

        public int AssetObjectId { get; set; }

        public int BrokerId { get; set; }

        public string Number { get; set; }

        public int Order { get; set; }

        public string Description { get; set; }
    }
}
