/*
 * Adds industry, asset, city and market filters to the shared search criteria for marketplace
 * clients.
 */
using Melvanex.Application.DTO.DealAgg;

namespace Melvanex.Application.DTO.MarketplaceAgg
{
    public class MarketplaceClientSearchCriteriaDTO : SearchCriteriaDTO
    {        
        public int[] Industries { get; set; }
        public int[] Assets { get; set; }
        public string[] Cities { get; set; }
        public int[] Markets { get; set; }
    }
}
