using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Domain.Aggregates.BrokerAgg
{
    /// <summary>
    /// A brokerage: the tenant of the system that owns assets, clients, deals and users.
    /// </summary>
    public class Broker : IBrokerSpecific
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public BrokerState State { get; set; }

        public Location Location { get; set; }

        public string LogoImageUrl { get; set; }

        public string LogoImageContentType { get; set; }

        public PaymentPeriods PaymentPeriodType { get; set; }

        /// <summary>
        /// A broker owns itself.
        /// </summary>
        int IBrokerSpecific.BrokerId => Id;

        /// <summary>
        /// Every state other than Active locks the broker and its users out.
        /// </summary>
        public bool IsLocked()
        {
            return State != BrokerState.Active;
        }

        public void ResetImage()
        {
            LogoImageUrl = null;
            LogoImageContentType = null;
        }
    }
}
