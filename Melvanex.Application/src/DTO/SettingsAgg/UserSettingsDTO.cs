/*
 * Holds per-user settings; Currency defaults to "€", and the payment period type may be null.
 */
using Melvanex.Domain.Aggregates.BrokerAgg;

namespace Melvanex.Application.DTO.SettingsAgg
{
    public class UserSettingsDTO
    {
        public PaymentPeriods? PaymentPeriodType { get; set; }
        public string Currency { get; set; } = "€";
    }
}
