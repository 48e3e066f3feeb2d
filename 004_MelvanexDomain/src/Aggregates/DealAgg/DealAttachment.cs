using System;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A document attached to a deal; the file lives in blob storage under Url. DocumentTypeId,
    /// Name, Path and DateAttachment are other names for AttachmentTypeId, FileName, Url and
    /// UploadDate, not columns of their own.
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

        public int DocumentTypeId
        {
            get => AttachmentTypeId;
            set => AttachmentTypeId = value;
        }

        public string Name
        {
            get => FileName;
            set => FileName = value;
        }

        public string Path
        {
            get => Url;
            set => Url = value;
        }

        public DateTime DateAttachment
        {
            get => UploadDate;
            set => UploadDate = value;
        }
    }
}
