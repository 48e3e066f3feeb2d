/*
 * Input for editing the user with Id, with the same email, display-name, role and locale checks as
 * CreateUserRequest plus a State and a mobile phone of up to 20 characters; ToString joins the
 * fields into one text line.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.UserAgg
{
    public class UpdateUserRequest
    {
        [Required]
        public int Id { get; set; }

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

        /// <summary>
        /// Range is checked against the enum's numeric value, so only states whose underlying value
        /// is 2 or 3 pass.
        /// </summary>
        [Required]
        [Range(2, 3)]
        public UserStateDTO State { get; set; }

        [Required]
        [Range(1, 2)]
        public int LocaleId { get; set; }

        [StringLength(20)]
        public string MobilePhone { get; set; }

        public override string ToString()
        {
            return $@"Id: {Id} " +
                $@"Email: {Email} " +
                $@"UserName: {DisplayName} " +
                $@"Broker Id: {BrokerId}" +
                $@"Role Id: {RoleId}" +
                $@"State: {State}" +
                $@"Mobile Phone: {MobilePhone}";
        }
    }
}
