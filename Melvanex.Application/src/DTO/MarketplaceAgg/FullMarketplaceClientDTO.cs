/*
 * Extends a marketplace client with its active and executed deals, as DealFullDTO lists, and with
 * its representatives.
 */
using System.Collections.Generic;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.RepresentativeAgg;

namespace Melvanex.Application.DTO.MarketplaceAgg
{
    public class FullMarketplaceClientDTO : MarketplaceClientDTO
    {
        public IEnumerable<DealFullDTO> ActiveDeals { get; set; }
        public IEnumerable<DealFullDTO> ExecutedDeals { get; set; }
        public IEnumerable<RepresentativeDTO> Representatives { get; set; }        
    }
}
