namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A space type the deal's client asks for.
    /// </summary>
    public class DealSpaceType
    {
        public int DealId { get; set; }

        public int SpaceTypeId { get; set; }
    }
}
