namespace Melvanex.Domain.Aggregates
{
    /// <summary>
    /// A record owned by one broker; the security service lets broker-bound roles act on it only
    /// when BrokerId is their broker's id.
    /// </summary>
    public interface IBrokerSpecific
    {
        int BrokerId { get; }
    }
}
