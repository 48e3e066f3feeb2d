using System;

namespace Melvanex.Application.Exceptions
{
    /// <summary>
    /// Should be used when a request is invalid for the current state
    /// </summary>
    public class BadRequestException : Exception
    {
        public BadRequestException(string message) : base(message) {}
    }
}
