namespace Melvanex.Domain.Aggregates.RoleAgg
{
    /// <summary>
    /// Role ids, named as the roles are stored. Admin is bound to no broker; User (the broker's
    /// user) and AssetManager belong to one broker. Guest is the role left after a role is removed
    /// and may do nothing.
    /// </summary>
    public enum Roles
    {
        Admin = 1,
        User = 2,
        AssetManager = 3,
        Guest = 4
    }
}
