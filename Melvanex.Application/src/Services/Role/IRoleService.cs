/*
 * Lists localized roles or fetches one by id; neither call takes a locale argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.RoleAgg;

namespace Melvanex.Application.Services.Role
{
    public interface IRoleService
    {
        Task<IEnumerable<RoleDTO>> GetLocalizedRolesAsync();
        Task<RoleDTO> GetLocalizedRoleAsync(int id);
    }
}
