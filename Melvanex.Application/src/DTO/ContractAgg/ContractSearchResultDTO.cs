using System.Collections.Generic;

namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary>
    /// Result for contract search query
    /// </summary>
    public class ContractSearchResultDTO
    {
        /// <summary>
        /// Actual search result items
        /// </summary>
        public IEnumerable<ContractSearchResultItemDTO> Items { get; set; }
        /// <summary>
        /// Summary data of the search result
        /// </summary>
        public ContractStatsDTO Stats { get; set; }
    }
}
