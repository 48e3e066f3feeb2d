using System;

namespace Melvanex.Domain.Aggregates.MasterContractAgg
{
    /// <summary>
    /// A document attached to a master contract; the file lives in blob storage under Url.
    /// </summary>
    public class MasterContractAttachment
    {
        public int Id { get; set; }

        public int MasterContractId { get; set; }

        public int AttachmentTypeId { get; set; }

        public string FileName { get; set; }

        public string FileType { get; set; }

        public string Url { get; set; }

        public DateTime UploadDate { get; set; }
    }
}
