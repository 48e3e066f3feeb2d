/*
 * Pairs a subject with a body template whose numbered placeholders EmailService fills through
 * string.Format.
 */
namespace Melvanex.Application.Services.Email
{
    public class LocalizedEmail
    {
        public string Subject { get; set; }
        public string BodyTemplate { get; set; }
    }
}
