// Stand-in for ASP.NET Identity 2.x OWIN integration: per-type objects stored on the OWIN context.
using System;
using Microsoft.Owin;

namespace Microsoft.AspNet.Identity.Owin
{
    /// <summary>Stores and fetches one object per type under "AspNet.Identity.Owin:" + the type's assembly-qualified name.</summary>
    public static class OwinContextExtensions
    {
        private const string KeyPrefix = "AspNet.Identity.Owin:";

        /// <summary>The object registered for T, or null when nothing is.</summary>
        public static T Get<T>(this IOwinContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            return context.Get<T>(KeyPrefix + typeof(T).AssemblyQualifiedName);
        }

        /// <summary>Registers value for T.</summary>
        public static IOwinContext Set<T>(this IOwinContext context, T value)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            return context.Set(KeyPrefix + typeof(T).AssemblyQualifiedName, value);
        }

        public static TManager GetUserManager<TManager>(this IOwinContext context)
        {
            return context.Get<TManager>();
        }
    }
}
