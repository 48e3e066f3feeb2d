using System;

namespace Melvanex.Infrastructure.Logging.Base
{
    /// <summary>
    /// Creates the loggers the services hold in their static Logger field.
    /// </summary>
    public static class LoggerFactory
    {
        public static ILogger CreateLog()
        {
            return new ConsoleLogger();
        }

        /// <summary>
        /// Writes to standard error, so that standard output stays free for a program's result.
        /// </summary>
        private class ConsoleLogger : ILogger
        {
            public void Debug(string message)
            {
                Write("DEBUG", message);
            }

            public void LogInfo(string message)
            {
                Write("INFO", message);
            }

            private static void Write(string level, string message)
            {
                Console.Error.WriteLine($"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} {level} {message}");
            }
        }
    }
}
