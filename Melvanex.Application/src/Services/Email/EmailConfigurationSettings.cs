/*
 * Defines a configuration section with apikey, from and fromName attributes. Each property reads
 * and writes its attribute through the base class indexer, casting the stored object back to
 * string.
 */
using System.Configuration;

namespace Melvanex.Application.Services.Email
{
    public class EmailConfigurationSettings : ConfigurationSection
    {
        [ConfigurationProperty("apikey")]
        public string ApiKey
        {
            get { return (string) this["apikey"]; }
            set { this["apikey"] = value; }
        }

        [ConfigurationProperty("from")]
        public string From
        {
            get { return (string) this["from"]; }
            set { this["from"] = value; }
        }

        [ConfigurationProperty("fromName")]
        public string FromName
        {
            get { return (string) this["fromName"]; }
            set { this["fromName"] = value; }
        }
    }
}
