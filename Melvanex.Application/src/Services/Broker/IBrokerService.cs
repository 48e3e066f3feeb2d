/*
 * Declares asynchronous broker operations: create and update take request objects and return a
 * BrokerDTO, while SetImage and ResetImage act by broker id and return no result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.BrokerAgg;
using Melvanex.DataAccess.ServiceAgents.File;

namespace Melvanex.Application.Services.Broker
{
    public interface IBrokerService
    {
        Task<BrokerDTO> CreateAsync(CreateBrokerRequest request);
        Task<BrokerDTO> UpdateAsync(UpdateBrokerRequest request);
        Task<IEnumerable<BrokerDTO>> GetAllAsync();
        Task<BrokerDTO> GetAsync(int id);
        Task SetImage(int brokerId, ImageFile imageFile);
        Task ResetImage(int brokerId);
    }
}
