/*
 * Pairs the deal search items with a DealStatsDTO.
 */
using System.Collections.Generic;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealSearchResponse
    {

        public IEnumerable<DealSearchItemDTO> Items { get; set; }

        public DealStatsDTO Stats { get; set; }
    }
}
