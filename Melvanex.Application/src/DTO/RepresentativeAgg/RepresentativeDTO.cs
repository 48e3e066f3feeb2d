/*
 * Plain carrier for a representative with the same nine fields as ClientRepresentativeRequest, but
 * with no validation attributes.
 */
namespace Melvanex.Application.DTO.RepresentativeAgg
{
    public class RepresentativeDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string MobilePhone { get; set; }

        public string Position { get; set; }

        public string Email { get; set; }

        public string OfficePhone { get; set; }

        public string CompanyName { get; set; }

        public bool IsMain { get; set; }

        public bool IsBroker { get; set; }
    }
}
