/*
 * Messaging event naming a newly created landlord by id only; LandlordId is set once in the
 * constructor.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Landlord
{
    /// <summary>
    /// A landlord was created.
    /// </summary>
    public class LandlordCreatedEvent : IEvent
    {
        public LandlordCreatedEvent(int landlordId)
        {
            LandlordId = landlordId;
        }

        public int LandlordId { get; }
    }
}
