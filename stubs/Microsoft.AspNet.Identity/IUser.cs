// Stand-in for ASP.NET Identity 2.x: the user and role shapes the managers and stores work on.
namespace Microsoft.AspNet.Identity
{
    public interface IUser<out TKey>
    {
        TKey Id { get; }

        string UserName { get; set; }
    }

    public interface IRole<out TKey>
    {
        TKey Id { get; }

        string Name { get; set; }
    }
}
