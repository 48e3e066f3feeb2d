namespace Melvanex.Domain.Aggregates.JournalAgg
{
    /// <summary>
    /// How a tracked property changed; the past-tense names are aliases of the same values.
    /// </summary>
    public enum PropertyChangeType
    {
        Update = 1,
        Updated = Update,
        Add = 2,
        Added = Add,
        Remove = 3,
        Removed = Remove
    }
}
