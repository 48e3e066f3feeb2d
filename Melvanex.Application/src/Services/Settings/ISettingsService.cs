/*
 * Returns user settings; no argument selects whose, so the implementation decides.
 */
using System.Threading.Tasks;
using Melvanex.Application.DTO.SettingsAgg;

namespace Melvanex.Application.Services.Settings
{
    public interface ISettingsService
    {
        Task<UserSettingsDTO> GetSettingsAsync();
    }
}
