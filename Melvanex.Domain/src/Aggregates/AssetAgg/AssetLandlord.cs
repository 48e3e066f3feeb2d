namespace Melvanex.Domain.Aggregates.AssetAgg
{
    /// <summary>
    /// Link between an asset and one of its landlords.
    /// </summary>
    public class AssetLandlord
    {
        public int Id { get; set; }

        public int AssetId { get; set; }

        public int LandlordId { get; set; }
    }
}
