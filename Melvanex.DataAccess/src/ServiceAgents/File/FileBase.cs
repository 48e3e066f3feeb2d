using System;

namespace Melvanex.DataAccess.ServiceAgents.File
{
    /// <summary>
    /// An uploaded or downloaded file: the raw bytes, or a base64 text, and its media type.
    /// </summary>
    public abstract class FileBase
    {
        public byte[] Data { get; set; }

        public string ContentType { get; set; }

        public string UniqueFileName { get; set; }

        public string OriginalFileName { get; set; }

        /// <summary>
        /// The base64 text the file came with, if any (a "data:...;base64," prefix is allowed).
        /// </summary>
        protected abstract string EncodedData { get; }

        /// <summary>
        /// The file's bytes: Data, else the decoded base64 text, else none.
        /// </summary>
        public byte[] GetBytes()
        {
            if (Data != null)
            {
                return Data;
            }

            var encoded = EncodedData;
            if (string.IsNullOrWhiteSpace(encoded))
            {
                return new byte[0];
            }

            var comma = encoded.IndexOf(',');
            return Convert.FromBase64String(comma >= 0 ? encoded.Substring(comma + 1) : encoded);
        }
    }
}
