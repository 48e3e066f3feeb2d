/*
 * Special symbol kinds; Currency, valued 1, is the only member.
 */
using Melvanex.Domain.Aggregates.SpecialSymbolAgg;

namespace Melvanex.Application.DTO.SpecialSymbolAgg
{
    public enum SpecialSymbolsDTO
    {
        Currency = 1
    }
}
