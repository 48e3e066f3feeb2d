using Microsoft.AspNet.Identity;

namespace Melvanex.Domain.Aggregates.RoleAgg
{
    /// <summary>
    /// A user role as the identity framework sees it; the ids are listed in <see cref="Roles"/>.
    /// </summary>
    public class Role : IRole<int>
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
