/*
 * Holds one client of a broker as a plain data record: state, names, optional industry, notes,
 * address and contact people.
 */
using System.Collections.Generic;
using Melvanex.Domain.Aggregates.LocationAgg;
using Melvanex.Domain.Aggregates.RepresentativeAgg;

namespace Melvanex.Domain.Aggregates.ClientAgg
{
    /// <summary>
    /// A tenant company of one broker, with its contact people.
    /// </summary>
    public class Client : IBrokerSpecific
    {
        public int Id { get; set; }

        /// <summary>
        /// Implements IBrokerSpecific directly, so ownership checks read this stored value.
        /// </summary>
        public int BrokerId { get; set; }

        /// <summary>
        /// A new Client holds 0 here, which is neither Active nor Archived until a state is set.
        /// </summary>
        public ClientState State { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public int? IndustryId { get; set; }

        public string Notes { get; set; }

        public Location Location { get; set; }

        public IEnumerable<Representative> Representatives { get; set; }
    }
}
