/*
 * Messaging event naming a changed market by id only; MarketId is set once in the constructor.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Market
{
    /// <summary>
    /// A market changed.
    /// </summary>
    public class MarketChangedEvent : IEvent
    {
        public MarketChangedEvent(int marketId)
        {
            MarketId = marketId;
        }

        public int MarketId { get; }
    }
}
