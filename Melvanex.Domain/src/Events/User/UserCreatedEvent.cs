/*
 * Immutable message carrying only the new user's id, set once at construction.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.User
{
    /// <summary>
    /// A user was created.
    /// </summary>
    public class UserCreatedEvent : IEvent
    {
        public UserCreatedEvent(int userId)
        {
            UserId = userId;
        }

        public int UserId { get; }
    }
}
