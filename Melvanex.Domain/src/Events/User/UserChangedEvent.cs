/*
 * Messaging event naming a changed user by id only; UserId is set once in the constructor.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.User
{
    /// <summary>
    /// A user changed.
    /// </summary>
    public class UserChangedEvent : IEvent
    {
        public UserChangedEvent(int userId)
        {
            UserId = userId;
        }

        public int UserId { get; }
    }
}
