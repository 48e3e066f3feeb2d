/*
 * Messaging event naming a newly created market by id only; MarketId is set once in the
 * constructor.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Market
{
    /// <summary>
    /// A market was created.
    /// </summary>
    public class MarketCreatedEvent : IEvent
    {
        public MarketCreatedEvent(int marketId)
        {
            MarketId = marketId;
        }

        public int MarketId { get; }
    }
}
