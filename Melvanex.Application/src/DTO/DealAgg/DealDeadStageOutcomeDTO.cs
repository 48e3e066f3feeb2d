/*
 * Pairs a dead-stage outcome id with its name.
 */
using Melvanex.Domain.Aggregates.DealAgg;
using FastMapper;
using Melvanex.Domain.Aggregates.ClientAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealDeadStageOutcomeDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
