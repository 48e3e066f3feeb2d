using System;

namespace Melvanex.Application.Exceptions
{
    /// <summary>
    /// Should be used when an entity with the same identity already exists
    /// </summary>
    public class AlreadyExistsException : Exception
    {
        public AlreadyExistsException(string message) : base(message) {}
    }
}
