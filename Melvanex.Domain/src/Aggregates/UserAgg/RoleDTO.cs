namespace Melvanex.Domain.Aggregates.UserAgg
{
    /// <summary>
    /// Role ids under the names the user rules use: Administrator is the admin (1), Broker the
    /// broker's user (2), Employee the asset manager (3).
    /// </summary>
    public enum RoleDTO
    {
        Administrator = 1,
        Broker = 2,
        Employee = 3
    }
}
