namespace Melvanex.Application.Services.Cache
{
    /// <summary>
    /// Marks the service that keeps the cache in step with domain events
    /// </summary>
    public interface ICacheService
    {
    }
}
