/*
 * Returns the industry list with its localizations; it takes no arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.IndustryAgg;

namespace Melvanex.Application.Services.Industry
{
    public interface IIndustryService
    {
        Task<IEnumerable<IndustryDTO>> GetIndustryLocalizations();
    }
}
