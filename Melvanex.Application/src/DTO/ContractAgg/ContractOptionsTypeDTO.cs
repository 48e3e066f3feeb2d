/*
 * Contract option types for transfer; Renewal, valued 1, is the only member.
 */
using Melvanex.Domain.Aggregates.ContractAgg;

namespace Melvanex.Application.DTO.ContractAgg
{
    public enum ContractOptionsTypeDTO
    {
        Renewal  = 1,
    }
}
