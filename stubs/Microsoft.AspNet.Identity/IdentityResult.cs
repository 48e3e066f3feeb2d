// Stand-in for ASP.NET Identity 2.x: the outcome of a manager operation.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AspNet.Identity
{
    /// <summary>Success flag plus error messages.</summary>
    public class IdentityResult
    {
        private static readonly IdentityResult _success = new IdentityResult(true, new string[0]);

        private IdentityResult(bool succeeded, IEnumerable<string> errors)
        {
            Succeeded = succeeded;
            Errors = errors;
        }

        public static IdentityResult Success => _success;

        public bool Succeeded { get; }

        public IEnumerable<string> Errors { get; }

        public static IdentityResult Failed(params string[] errors)
        {
            return new IdentityResult(false, errors ?? new string[0]);
        }
    }
}
