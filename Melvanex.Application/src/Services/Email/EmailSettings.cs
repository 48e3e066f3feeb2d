/*
 * Carries the API key, sender address and sender name that EmailService sends with.
 */
namespace Melvanex.Application.Services.Email
{
    public class EmailSettings
    {
        public string ApiKey { get; set; }
        public string From { get; set; }
        public string FromName { get; set; }
    }
}
