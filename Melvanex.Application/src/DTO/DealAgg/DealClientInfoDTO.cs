/*
 * Gives the id, full name and short name of the client on a deal, and holds no logic.
 */
using Melvanex.Domain.Aggregates.DealAgg;
using FastMapper;
using Melvanex.Domain.Aggregates.ClientAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealClientInfoDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }
    }
}
