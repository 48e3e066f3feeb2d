/*
 * Broker states for transfer, with Unknown as the zero default.
 */
namespace Melvanex.Application.DTO.BrokerAgg
{
    public enum BrokerStateDTO
    {
        Unknown = 0,
        Active = 1,
        Archived = 2,
    }
}
