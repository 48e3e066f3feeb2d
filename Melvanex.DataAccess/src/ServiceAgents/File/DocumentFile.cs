namespace Melvanex.DataAccess.ServiceAgents.File
{
    /// <summary>
    /// A document (attachment) file.
    /// </summary>
    public class DocumentFile : FileBase
    {
        public string FileData { get; set; }

        protected override string EncodedData => FileData;
    }
}
