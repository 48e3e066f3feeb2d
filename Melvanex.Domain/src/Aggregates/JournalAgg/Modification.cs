namespace Melvanex.Domain.Aggregates.JournalAgg
{
    /// <summary>
    /// What one journal row of an edit changed.
    /// </summary>
    public class Modification
    {
        public ChangeType ChangeType { get; set; }

        public string PropertyName { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }
    }
}
