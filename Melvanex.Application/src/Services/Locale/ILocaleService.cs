/*
 * Returns the available locales as LocaleDTO objects, with no filtering arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.LocaleAgg;

namespace Melvanex.Application.Services.Locale
{
    public interface ILocaleService
    {
        Task<IEnumerable<LocaleDTO>> GetLocalesAsync();
    }
}
