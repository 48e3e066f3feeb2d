using System;

namespace Melvanex.Application.Exceptions
{
    /// <summary>
    /// Should be used to pass any other application failure to layer above
    /// </summary>
    public class AppException : Exception
    {
        public AppException(string message) : base(message) {}
    }
}
