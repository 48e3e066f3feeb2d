/*
 * Adds the client's representatives to the full client view; the list starts empty, not null, when
 * it is never set.
 */
using System.Collections.Generic;
using System.Linq;
using Melvanex.Application.DTO.RepresentativeAgg;

namespace Melvanex.Application.DTO.ClientAgg
{
    public class ClientFullDTO : ClientDTO
    {
        public IEnumerable<RepresentativeDTO> Representatives { get; set; } = Enumerable.Empty<RepresentativeDTO>();
    }
}
