using System;

namespace Melvanex.DataAccess.ServiceAgents.File
{
    /// <summary>
    /// A document (attachment) file.
    /// </summary>
    public class DocumentFile : FileBase
    {
        public string FileData { get; set; }

        public string FileName => OriginalFileName ?? UniqueFileName;

        public string Base64Data => FileData ?? (Data != null ? Convert.ToBase64String(Data) : null);

        public int ContentLength => GetBytes().Length;

        protected override string EncodedData => FileData;
    }
}
