/*
 * Asset states for transfer, with Unknown as the zero default.
 */
using Melvanex.Domain.Aggregates.AssetAgg;

namespace Melvanex.Application.DTO.AssetAgg
{
    public enum AssetStateDTO
    {
        Unknown  = 0,
        Pending  = 1,
        Active   = 2,
        Archived = 3,
    }
}
