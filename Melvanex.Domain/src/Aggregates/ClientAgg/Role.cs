namespace Melvanex.Domain.Aggregates.ClientAgg
{
    /// <summary>
    /// Role ids under the names the client and asset rules use; the same ids as
    /// <see cref="RoleAgg.Roles"/>: Admin 1, the broker's user 2, the asset manager 3.
    /// </summary>
    public enum Role
    {
        Admin = 1,
        Broker = 2,
        BrokerAdmin = 2,
        BrokerHelper = 3,
        BrokerOperator = 3
    }
}
