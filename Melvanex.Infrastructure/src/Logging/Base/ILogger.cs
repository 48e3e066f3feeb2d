namespace Melvanex.Infrastructure.Logging.Base
{
    /// <summary>
    /// Writes the application's diagnostic messages.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);

        void LogInfo(string message);
    }
}
