/*
 * Declares creating a deal comment and reading a deal's comments page by page through an offset
 * and a count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.DealAgg;

namespace Melvanex.Application.Services.DealComment
{
    public interface IDealCommentService
    {
        Task<DealCommentDTO> CreateAsync(DealCommentRequest request);
        Task<IEnumerable<DealCommentDTO>> FindByDealIdAsync(int dealId, int offset, int count);
    }
}
