/*
 * Input for creating a user, checked by data annotations: a well-formed email of up to 256
 * characters, a non-blank display name of up to 50, RoleId from 1 to 3, LocaleId from 1 to 2, an
 * optional BrokerId and a mobile phone of at most 11 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.UserAgg
{
    public class CreateUserRequest
    {
        [Required]
        [EmailAddress]
        [StringLength(256)]
        public string Email { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(50)]
        public string DisplayName { get; set; }

        [Required]
        [Range(1, 3)]
        public int RoleId { get; set; }

        public int? BrokerId { get; set; }

        [Required]
        [Range(1, 2)]
        public int LocaleId { get; set; }

        [StringLength(11)]
        public string MobilePhone { get; set; }

        public override string ToString()
        {
            return $@"Email: {Email} " +
                $@"UserName: {DisplayName} " +
                $@"Broker Id: {BrokerId}" +
                $@"Role Id: {RoleId}" +
                $@"Locale Id: {LocaleId}" +
                $@"Mobile Phone: {MobilePhone}";
        }
    }
}
