/*
 * Asks for a password reset for one email, which must be non-blank; DataType does not check its
 * format.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.UserAgg
{
    public class SendResetPasswordRequest
    {
        [Required(AllowEmptyStrings = false, ErrorMessage = "Required")]
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }
    }
}
