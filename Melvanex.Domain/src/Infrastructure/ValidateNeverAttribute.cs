using System;

namespace Melvanex.Domain.Infrastructure
{
    /// <summary>
    /// Marks a parameter that request validation leaves alone.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class ValidateNeverAttribute : Attribute
    {
    }
}
