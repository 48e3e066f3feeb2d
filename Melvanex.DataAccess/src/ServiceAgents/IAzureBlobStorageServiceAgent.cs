using System.Threading.Tasks;
using Melvanex.DataAccess.ServiceAgents.File;

namespace Melvanex.DataAccess.ServiceAgents
{
    /// <summary>
    /// Stores images and documents as blobs; containers are created when missing.
    /// </summary>
    public interface IAzureBlobStorageServiceAgent
    {
        /// <summary>
        /// Stores a publicly readable image and returns its URL.
        /// </summary>
        Task<string> StoreImageAsync(string container, ImageFile file);

        Task RemoveImageAsync(string container, string url);

        /// <summary>
        /// Stores a private document and returns its URL (null or empty on failure).
        /// </summary>
        Task<string> StorePrivateDocumentAsync(string container, DocumentFile file);

        /// <summary>
        /// Reads a document by its URL or blob name.
        /// </summary>
        Task<DocumentFile> ReadDocumentAsync(string container, string url);

        Task RemoveDocumentAsync(string container, string url);
    }
}
