namespace Melvanex.Domain.Aggregates.AssetAgg
{
    /// <summary>
    /// Life-cycle state of an asset; the values match AssetStateDTO.
    /// </summary>
    public enum AssetState
    {
        Unknown = 0,
        Pending = 1,
        Active = 2,
        Archive = 3
    }
}
