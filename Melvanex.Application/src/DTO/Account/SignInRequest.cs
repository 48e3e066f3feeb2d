/*
 * Carries sign-in form data. Email must be present and pass the email format check, while
 * Password's DataType only marks the field for display and adds no rule.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.Account
{
    public class SignInRequest
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        public bool RememberMe { get; set; }
    }
}
