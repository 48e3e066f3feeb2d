/*
 * File payloads for documents and images. The abstract base holds the raw bytes, content type and
 * both file names, and each concrete subclass adds one string field beside the inherited byte
 * array.
 */
namespace Melvanex.Application.DTO.DocumentAgg
{
    public class DocumentFileDTO : FileDTO
    {
        public string FileData { get; set; }
    }

    public class ImageFileDTO : FileDTO
    {
        public string ImageData { get; set; }
    }

    public abstract class FileDTO
    {
        public byte[] Data { get; set; }
        public string ContentType { get; set; }
        public string UniqueFileName { get; set; }
        public string OriginalFileName { get; set; }
    }
}
