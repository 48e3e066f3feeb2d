/*
 * Stores, reads and removes files as block blobs in named containers. Storing and reading go
 * through GetContainerAsync, which creates a missing container: public for images, private for
 * documents. Removing only resolves a reference and deletes the blob if it exists. Callers keep
 * the returned blob URL and later pass it, or a bare blob name, back in, and BlobName turns it
 * into the blob name.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Infrastructure.Logging.Base;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Melvanex.DataAccess.ServiceAgents
{
    /// <summary>
    /// Blob storage on the account named by the "AzureWebJobsStorage" connection string.
    /// </summary>
    public class AzureBlobStorageServiceAgent : IAzureBlobStorageServiceAgent
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly CloudBlobClient _client;

        /// <summary>
        /// Throws if the connection string entry is missing from configuration.
        /// </summary>
        public AzureBlobStorageServiceAgent()
            : this(ConfigurationManager.ConnectionStrings["AzureWebJobsStorage"].ConnectionString)
        {
        }

        public AzureBlobStorageServiceAgent(string connectionString)
        {
            _client = CloudStorageAccount.Parse(connectionString).CreateCloudBlobClient();
        }

        public Task<string> StoreImageAsync(string container, ImageFile file)
        {
            return StoreAsync(container, file, BlobContainerPublicAccessType.Blob);
        }

        public Task RemoveImageAsync(string container, string url)
        {
            return RemoveAsync(container, url);
        }

        public Task<string> StorePrivateDocumentAsync(string container, DocumentFile file)
        {
            return StoreAsync(container, file, BlobContainerPublicAccessType.Off);
        }

        public async Task<DocumentFile> ReadDocumentAsync(string container, string url)
        {
            Logger.Debug($"AzureBlobStorageServiceAgent: reading {url} from {container}");
            var blob = (await GetContainerAsync(container, BlobContainerPublicAccessType.Off)).GetBlockBlobReference(BlobName(container, url));
            using (var stream = new MemoryStream())
            {
                // The whole blob is read into memory. Both file names are set to the blob name, so
                // the name given at upload is not recovered.
                await blob.DownloadToStreamAsync(stream);
                return new DocumentFile
                {
                    Data = stream.ToArray(),
                    ContentType = blob.Properties.ContentType,
                    UniqueFileName = blob.Name,
                    OriginalFileName = blob.Name
                };
            }
        }

        public Task RemoveDocumentAsync(string container, string url)
        {
            return RemoveAsync(container, url);
        }

        private async Task<string> StoreAsync(string container, FileBase file, BlobContainerPublicAccessType access)
        {
            // The stored name is a new 32-hex-digit GUID plus the extension of the original name,
            // else of the unique name. For example, report.pdf becomes the GUID followed by .pdf,
            // and a name without an extension gives the bare GUID.
            var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.OriginalFileName ?? file.UniqueFileName ?? string.Empty);
            Logger.Debug($"AzureBlobStorageServiceAgent: storing {name} in {container}");
            var blob = (await GetContainerAsync(container, access)).GetBlockBlobReference(name);
            if (!string.IsNullOrEmpty(file.ContentType))
            {
                blob.Properties.ContentType = file.ContentType;
            }

            // GetBytes gives Data, else the decoded base64 text, else an empty array, so a file
            // without content uploads as an empty blob.
            var bytes = file.GetBytes();
            await blob.UploadFromByteArrayAsync(bytes, 0, bytes.Length);
            return blob.Uri.ToString();
        }

        private async Task RemoveAsync(string container, string url)
        {
            // A blank URL returns at once without touching storage.
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            Logger.Debug($"AzureBlobStorageServiceAgent: removing {url} from {container}");
            var reference = _client.GetContainerReference(container).GetBlockBlobReference(BlobName(container, url));
            // A blob that is already gone is not an error.
            await reference.DeleteIfExistsAsync();
        }

        private async Task<CloudBlobContainer> GetContainerAsync(string container, BlobContainerPublicAccessType access)
        {
            var reference = _client.GetContainerReference(container);
            // The access level takes effect only when this call creates the container.
            await reference.CreateIfNotExistsAsync(access, null, null);
            return reference;
        }

        /// <summary>
        /// The blob name from a blob URL (the part after the container) or from a bare name.
        /// </summary>
        private static string BlobName(string container, string url)
        {
            // A value that is not an absolute URI is taken as the blob name itself.
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return url;
            }

            var segments = Uri.UnescapeDataString(uri.AbsolutePath).Split('/').Where(s => s.Length > 0).ToList();
            var index = segments.IndexOf(container);
            // For example, a path /docs/a%20b/c.pdf with container docs gives the segments docs, a
            // b and c.pdf, and so the name a b/c.pdf. If the container is not in the path, only
            // the last segment is used.
            return string.Join("/", index >= 0 ? segments.Skip(index + 1) : segments.Skip(segments.Count - 1));
        }
    }
}
