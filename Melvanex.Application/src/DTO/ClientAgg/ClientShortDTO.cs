/*
 * Holds the minimal client data: id, state, name, owning broker and address. The address object is
 * created up front, so it stays non-null unless null is assigned.
 */
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.ClientAgg
{
    public class ClientShortDTO
    {
        public int Id { get; set; }
        public ClientStateDTO State { get; set; }
        //basic data
        public string Name { get; set; }
        public int BrokerId { get; set; }
        public LocationDTO Location { get; set; } = new LocationDTO();
    }
}
