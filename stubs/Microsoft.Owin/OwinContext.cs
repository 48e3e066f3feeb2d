// Stand-in for Katana's Microsoft.Owin: a per-request context over an environment dictionary.
using System;
using System.Collections.Generic;
using Microsoft.Owin.Security;

namespace Microsoft.Owin
{
    /// <summary>Per-request OWIN context.</summary>
    public interface IOwinContext
    {
        IDictionary<string, object> Environment { get; }

        IAuthenticationManager Authentication { get; }

        T Get<T>(string key);

        IOwinContext Set<T>(string key, T value);
    }

    /// <summary>Context over an environment dictionary, with an in-memory authentication manager.</summary>
    public class OwinContext : IOwinContext
    {
        public OwinContext()
            : this(new Dictionary<string, object>(StringComparer.Ordinal))
        {
        }

        public OwinContext(IDictionary<string, object> environment)
        {
            Environment = environment ?? throw new ArgumentNullException(nameof(environment));
            Authentication = new AuthenticationManager();
        }

        public IDictionary<string, object> Environment { get; }

        public IAuthenticationManager Authentication { get; }

        /// <summary>The value under key, or default(T) when absent.</summary>
        public T Get<T>(string key)
        {
            return Environment.TryGetValue(key, out var value) ? (T)value : default(T);
        }

        public IOwinContext Set<T>(string key, T value)
        {
            Environment[key] = value;
            return this;
        }
    }
}
