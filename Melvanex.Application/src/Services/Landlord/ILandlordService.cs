/*
 * Declares creating and listing landlords; a null brokerId passes the Range check, while 0 or a
 * negative id fails when validated.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Melvanex.Application.DTO.LandlordAgg;

namespace Melvanex.Application.Services.Landlord
{
    public interface ILandlordService
    {
        Task<LandlordShortDTO> CreateAsync(CreateLandlordRequest request);
        Task<IEnumerable<LandlordShortDTO>> GetAllAsync([Range(1, int.MaxValue)]int? brokerId = null);
    }
}
