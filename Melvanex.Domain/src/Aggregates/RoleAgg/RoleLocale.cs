namespace Melvanex.Domain.Aggregates.RoleAgg
{
    /// <summary>
    /// The name of a role in one locale; Id is the role id.
    /// </summary>
    public class RoleLocale
    {
        public int Id { get; set; }

        public int LocaleId { get; set; }

        public string Name { get; set; }
    }
}
