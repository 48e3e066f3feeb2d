// Stand-in for ASP.NET Identity 2.x OWIN integration: options handed to the per-context manager factories.
using Microsoft.Owin.Security.DataProtection;

namespace Microsoft.AspNet.Identity.Owin
{
    /// <summary>Options for a Create(options, context) factory of T.</summary>
    public class IdentityFactoryOptions<T>
    {
        public IDataProtectionProvider DataProtectionProvider { get; set; }
    }
}
