/*
 * Client states for transfer; no member has value 0, so default(ClientStateDTO) names neither.
 */
using Melvanex.Domain.Aggregates.ClientAgg;

namespace Melvanex.Application.DTO.ClientAgg
{
    public enum ClientStateDTO
    {
        Active = 1,
        Archived = 2
    }
}
