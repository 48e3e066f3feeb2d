using Melvanex.Domain.Aggregates.RepresentativeAgg;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A contact person taking part in a deal, with the clients of both sides.
    /// </summary>
    public class DealRepresentative
    {
        public int Id { get; set; }

        public int DealId { get; set; }

        public int RepresentativeId { get; set; }

        public int RepresentativeTypeId { get; set; }

        public int DealClientId { get; set; }

        public int RepresentativeClientId { get; set; }

        public Representative Details { get; set; }
    }
}
