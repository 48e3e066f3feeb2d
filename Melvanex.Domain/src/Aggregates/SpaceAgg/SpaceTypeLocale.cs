namespace Melvanex.Domain.Aggregates.SpaceAgg
{
    /// <summary>
    /// The name (Text) of a space type in one locale; Id is the space type id, which lists also
    /// show as Value.
    /// </summary>
    public class SpaceTypeLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Text { get; set; }

        public int Value => Id;
    }
}
