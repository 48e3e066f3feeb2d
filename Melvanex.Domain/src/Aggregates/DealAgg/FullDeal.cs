using System.Collections.Generic;
using Melvanex.Domain.Aggregates.MarketAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A deal with everything its detail view and the change journal need: markets, space types,
    /// attachments, type, lead user name and creator.
    /// </summary>
    public class FullDeal : Deal
    {
        public string LeadUserDisplayName { get; set; }

        public int CreatedBy { get; set; }

        public DealTypeLocale DealType { get; set; }

        public IEnumerable<Market> Markets { get; set; }

        public IEnumerable<SpaceTypeLocale> SpaceTypes { get; set; }

        public IEnumerable<DealAttachment> Attachments { get; set; }
    }
}
