/*
 * Input to accept an invitation with name, password and phone, plus a plain registration summary.
 * Validation requires matching passwords of at least 6 characters, and the request's ToString
 * masks secret fields.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.RegistrationAgg
{
    public class ConfirmInvitationRequest
    {
        [Required]
        [MaxLength(50)]
        public string DisplayName { get; set; }

        [Required]
        [MinLength(6)]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// Compare fails unless this value equals Password exactly.
        /// </summary>
        [Required]
        [Compare("Password")]
        [DataType(DataType.Password)]
        public string ConfirmPassword { get; set; }

        public string Token { get; set; }

        [StringLength(20)]
        public string MobilePhone { get; set; }

        /// <summary>
        /// Password, ConfirmPassword and Token print as *** so their values never reach the
        /// returned text; Token has no validation attributes.
        /// </summary>
        public override string ToString()
        {
            var message = $"DisplayName: {DisplayName}";
            message += "Password: ***";
            message += "ConfirmPassword: ***";
            message += "Token: ***";
            message += $"Mobile Phone: {MobilePhone}";
            return message;
        }
    }

    public class RegistrationDTO
    {
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }

        public override string ToString()
        {
            return $"{DisplayName} {Email} {MobilePhone}";
        }
    }
}
