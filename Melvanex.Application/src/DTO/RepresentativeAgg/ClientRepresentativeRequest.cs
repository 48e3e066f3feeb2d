/*
 * Input model for a client representative, checked by data annotations: Name is mandatory and at
 * most 255 characters, the phones 20, Position and CompanyName 100, and Email must look like an
 * address when given.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.RepresentativeAgg
{
    public class ClientRepresentativeRequest
    {
        public int Id { get; set; }

        [Required]
        [StringLength(255)]
        public string Name { get; set; }

        [StringLength(20)]
        public string MobilePhone { get; set; }

        [StringLength(20)]
        public string OfficePhone { get; set; }

        [StringLength(100)]
        public string Position { get; set; }

        [EmailAddress]
        public string Email { get; set; }

        [StringLength(100)]
        public string CompanyName { get; set; }

        public bool IsMain { get; set; }

        [Required]
        public bool IsBroker { get; set; }
    }
}
