namespace Melvanex.Domain.Aggregates.AttachmentTypeAgg
{
    /// <summary>
    /// The name of an attachment type in one locale; Id is the attachment type's id.
    /// </summary>
    public class AttachmentTypeLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Value { get; set; }
    }
}
