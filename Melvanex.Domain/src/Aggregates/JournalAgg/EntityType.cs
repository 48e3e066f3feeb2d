namespace Melvanex.Domain.Aggregates.JournalAgg
{
    /// <summary>
    /// The kind of entity a journal row is about.
    /// </summary>
    public enum EntityType
    {
        Deal = 1
    }
}
