namespace Melvanex.Domain.Aggregates.LandlordAgg
{
    /// <summary>
    /// Role ids under the names the landlord rules use: SuperAdmin is the admin (1); the two
    /// scoped admins are the broker-bound roles, the broker's user (2) and the asset manager (3).
    /// </summary>
    public static class RoleEnum
    {
        public const int SuperAdmin = 1;
        public const int LandlordAdmin = 2;
        public const int TenantAdmin = 3;
    }
}
