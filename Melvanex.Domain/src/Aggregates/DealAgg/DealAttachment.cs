using System;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A document attached to a deal; the file lives in blob storage under Url. Name is another
    /// name for FileName and URL for Url, not columns of their own; Type is the attachment type's
    /// name in the reader's locale.
    /// </summary>
    public class DealAttachment
    {
        public int Id { get; set; }

        public int DealId { get; set; }

        public int AttachmentTypeId { get; set; }

        public string FileName { get; set; }

        public string FileType { get; set; }

        public string Url { get; set; }

        public DateTime UploadDate { get; set; }

        public string Type { get; set; }

        public string URL => Url;

        public string Name
        {
            get => FileName;
            set => FileName = value;
        }    }
}
