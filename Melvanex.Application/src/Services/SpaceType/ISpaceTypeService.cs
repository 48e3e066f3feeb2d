/*
 * Lists localized space types without a locale argument, or fetches one type for an explicitly
 * given locale id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.SpaceAgg;

namespace Melvanex.Application.Services.SpaceType
{
    public interface ISpaceTypeService
    {
        Task<IEnumerable<SpaceTypeDTO>> GetLocalizedSpaceTypesAsync();
        Task<SpaceTypeDTO> GetLocalizedSpaceTypeAsync(int spaceTypeId, int localeId);
    }
}
