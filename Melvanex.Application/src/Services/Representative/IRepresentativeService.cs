/*
 * Declares client representative operations, each scoped by a client id.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.RepresentativeAgg;
using System.Threading.Tasks;

namespace Melvanex.Application.Services.Representative
{
    public interface IRepresentativeService
    {
        Task<IEnumerable<RepresentativeDTO>> GetAllByClientIdAsync(int clientId);
        /// <summary>
        /// Here clientId precedes id, while DeleteAsync takes id first; both are int, so a swapped
        /// call still compiles.
        /// </summary>
        Task<RepresentativeDTO> GetByIdAndClientIdAsync(int clientId, int id);
        Task<RepresentativeDTO> CreateAsync(ClientRepresentativeRequest request, int clientId);
        Task<RepresentativeDTO> UpdateAsync(ClientRepresentativeRequest request, int clientId);
        Task DeleteAsync(int id, int clientId);
        Task<IEnumerable<RepresentativeDTO>> Search(int clientId, string search = null, int? maxResults = null);
    }
}
