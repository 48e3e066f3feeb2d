/*
 * Holds a client's contact person with phones, email, position and company, tied to a broker
 * through IBrokerSpecific; the IsBroker flag alone decides which RepresentativeType the person
 * counts as.
 */
namespace Melvanex.Domain.Aggregates.RepresentativeAgg
{
    /// <summary>
    /// A contact person of a client, or a broker acting for it.
    /// </summary>
    public class Representative : IBrokerSpecific
    {
        public int Id { get; set; }

        public int ClientId { get; set; }

        public int BrokerId { get; set; }

        public string Name { get; set; }

        public string MobilePhone { get; set; }

        public string OfficePhone { get; set; }

        public string Position { get; set; }

        public string Email { get; set; }

        public string CompanyName { get; set; }

        public bool IsMain { get; set; }

        public bool IsBroker { get; set; }

        /// <summary>
        /// Computed on every read and has no setter: IsBroker true gives Broker, false gives
        /// Tenant, so change IsBroker to change the type.
        /// </summary>
        public RepresentativeType Type => IsBroker ? RepresentativeType.Broker : RepresentativeType.Tenant;
    }
}
