/*
 * Completes a password reset: the email and token identify the request, and the new password must
 * be non-blank, at least six characters and equal to ConfirmPassword, which has the same length
 * check itself.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.UserAgg
{
    public class ResetPasswordRequest
    {
        [Required(AllowEmptyStrings = false, ErrorMessage = "Required")]
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Required")]
        public string Token { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Required")]
        [DataType(DataType.Password)]
        [MinLength(6)]
        public string NewPassword { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Required")]
        [MinLength(6)]
        [Compare("NewPassword")]
        public string ConfirmPassword { get; set; }
    }
}
