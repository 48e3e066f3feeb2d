/*
 * Declares market create, update, delete, lookup and search; create and update take the same
 * MarketRequest, so any id an update needs must travel inside it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Melvanex.Application.DTO.MarketAgg;

namespace Melvanex.Application.Services.Market
{
    public interface IMarketService
    {
        Task<MarketDTO> CreateAsync(MarketRequest request);
        Task<MarketDTO> UpdateAsync(MarketRequest request);
        Task DeleteAsync(int id);
        Task<IEnumerable<MarketDTO>> GetAllAsync();
        Task<MarketDTO> GetAsync(int id);
        Task<IEnumerable<MarketDTO>> Search(string searchString, int? maxResults);
    }
}
