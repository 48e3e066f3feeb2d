using Melvanex.Domain.Aggregates.BrokerAgg;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.Application.Context
{
    /// <summary>
    /// Key type of UserId is generic so the context can follow the identity store's key type.
    /// </summary>
    public interface IUserContext<TKey>
    {
        TKey UserId { get; }
        bool IsAuthenticated { get; }

        User User { get; }

        /// <summary>
        ///     Current user role
        /// </summary>
        int? Role { get; }

        /// <summary>
        ///     Current logged broker in
        /// </summary>
        Broker Broker { get; }

        /// <summary>
        ///     BrokerId of <see cref="Broker" />
        /// </summary>
        int? BrokerId { get; }

        /// <summary>
        ///     LocaleId of <see cref="User" />
        /// </summary>
        int LocaleId { get; }
    }
}
