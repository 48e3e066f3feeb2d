using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Asset
{
    /// <summary>
    /// An asset, or a building, floor or space in it, changed.
    /// </summary>
    public class AssetChangedEvent : IEvent
    {
        public AssetChangedEvent(int assetId)
        {
            AssetId = assetId;
        }

        public int AssetId { get; }
    }
}
