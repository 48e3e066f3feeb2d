/*
 * Declares asynchronous client operations whose results come in three DTO shapes: short for
 * creation and listing, standard for update, lookup and search, and full for GetFullClientAsync.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Melvanex.Application.DTO.ClientAgg;

namespace Melvanex.Application.Services.Client
{
    public interface IClientService
    {
        Task<ClientShortDTO> CreateAsync(CreateClientRequest request);
        /// <summary>
        /// RangeAttribute treats null as valid, so omitting brokerId passes, while 0 or a negative
        /// id fails wherever these annotations are validated.
        /// </summary>
        Task<IEnumerable<ClientShortDTO>> GetAllAsync([Range(1, int.MaxValue)]int? brokerId = null);
        Task<ClientDTO> UpdateAsync(UpdateClientRequest request);
        Task<ClientDTO> GetAsync(int id);
        Task<ClientFullDTO> GetFullClientAsync(int id);
        Task<ClientDTO> UpdateBasicDataAsync(UpdateClientBasicDataRequest request);
        Task<IEnumerable<ClientDTO>> SearchByName(string searchString, int? maxResults);
    }
}
