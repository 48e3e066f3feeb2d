using System;

namespace Melvanex.Application.Exceptions
{
    /// <summary>
    /// Should be used when a requested entity does not exist
    /// </summary>
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message) {}
    }
}
