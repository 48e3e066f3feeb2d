/*
 * Carries an email and a reset token to be checked; both must be non-blank, and DataType only
 * marks the email without checking its format.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.UserAgg
{
    public class CheckResetPasswordTokenRequest
    {
        [Required(AllowEmptyStrings = false, ErrorMessage = "Required")]
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Required")]
        public string Token { get; set; }
    }
}
