/*
 * Declares creating a contract comment and reading a contract's comments page by page through an
 * offset and a count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.ContractCommentAgg;

namespace Melvanex.Application.Services.ContractComment
{
    public interface IContractCommentService
    {
        Task<ContractCommentDto> CreateAsync(ContractCommentRequest request);
        Task<IEnumerable<ContractCommentSearchItemDto>> FindByContractIdAsync(int contractId, int offset, int count);
    }
}
