// Stand-in for ASP.NET Identity 2.x: the role manager (the application only constructs it).
using System;

namespace Microsoft.AspNet.Identity
{
    /// <summary>Role manager over a role store.</summary>
    public class RoleManager<TRole, TKey>
        where TRole : class, IRole<TKey>
        where TKey : IEquatable<TKey>
    {
        public RoleManager(IRoleStore<TRole, TKey> store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
        }

        protected IRoleStore<TRole, TKey> Store { get; }
    }
}
