using System.Configuration;

namespace Melvanex.Infrastructure
{
    /// <summary>
    /// Settings read from the host's configuration file.
    /// </summary>
    public static class EnvSettings
    {
        /// <summary>
        /// Root address of the web site, used in mail links and avatar URLs.
        /// </summary>
        public static string WebRootUrl => GetConfigSettingStr("WebRootUrl") ?? string.Empty;

        public static string GetConfigSettingStr(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
