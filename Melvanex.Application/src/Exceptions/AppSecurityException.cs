using System;
using System.Runtime.Serialization;

namespace Melvanex.Application.Exceptions
{
    /// <summary>
    /// Should be used to throw security exception to layer above
    /// </summary>
    public class AppSecurityException : Exception
    {
        public AppSecurityException() {}
        
        public AppSecurityException(string message) : base(message) {}

        public AppSecurityException(string message, Exception innerException) : base(message, innerException) {}

        /// <summary>
        /// Serialization constructor, so the exception can be rebuilt when it is deserialized.
        /// </summary>
        protected AppSecurityException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
