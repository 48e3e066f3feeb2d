/*
 * Sets a new password for the user with UserId; the password needs at least six characters and an
 * exactly matching confirmation.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.UserAgg
{
    public class ChangePasswordRequest
    {
        [Required]
        [DataType(DataType.Password)]
        [MinLength(6)]
        public string NewPassword { get; set; }

        [Compare("NewPassword")]
        public string ConfirmPassword { get; set; }

        public int UserId { get; set; }
    }
}
