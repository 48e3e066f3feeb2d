/*
 * Returns the localized deal type list; no locale argument is passed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.DealAgg;

namespace Melvanex.Application.Services.DealType
{
    public interface IDealTypeService
    {
        Task<IEnumerable<DealTypeDTO>> GetLocalizedDealTypes();
    }
}
