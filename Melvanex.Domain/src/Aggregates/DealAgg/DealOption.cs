using System.Collections.Generic;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// One option offered to the deal's client: a set of buildings with the spaces in them.
    /// </summary>
    public class DealOption
    {
        public int Id { get; set; }

        public int DealId { get; set; }

        public IEnumerable<DealOptionObject> Objects { get; set; }
    }
}
