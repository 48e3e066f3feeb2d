/*
 * Holds the executed-deal count with decimal figures for time to close, net effective rent and
 * starting rent.
 */
namespace Melvanex.Application.DTO.GlobalStatsAgg
{
    public class ExecutedDealsGlobalStatsDTO
    {
        public int TotalDealsCount { get; set; }

        public decimal TimeToClose { get; set; }

        public decimal NetEffectiveRent { get; set; }

        public decimal StartingRent { get; set; }
    }
}
