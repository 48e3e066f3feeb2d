namespace Melvanex.Domain.Aggregates.RepresentativeAgg
{
    /// <summary>
    /// Role ids compared with the signed-in user's role; SuperUser is the admin (role 1), who is
    /// not bound to a broker.
    /// </summary>
    public static class UserRoles
    {
        public const int SuperUser = 1;
    }
}
