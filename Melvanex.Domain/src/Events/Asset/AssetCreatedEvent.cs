/*
 * Messaging event naming a newly created asset by id only; AssetId is set once in the constructor.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Asset
{
    /// <summary>
    /// An asset was created.
    /// </summary>
    public class AssetCreatedEvent : IEvent
    {
        public AssetCreatedEvent(int assetId)
        {
            AssetId = assetId;
        }

        public int AssetId { get; }
    }
}
