/*
 * Extends the short client view with notes, an optional industry id and a short name.
 */
using Melvanex.Application.DTO.RepresentativeAgg;

namespace Melvanex.Application.DTO.ClientAgg
{
    public class ClientDTO : ClientShortDTO
    {
        public string Notes { get; set; }
        public int? IndustryId { get; set; }
        public string ShortName { get; set; }
    }
}
