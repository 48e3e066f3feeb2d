namespace Melvanex.Domain.Aggregates.StatisticsAgg
{
    /// <summary>
    /// Executed deals: how many, how long they took to close and the rents agreed.
    /// </summary>
    public class ExecutedDealsGlobalStats
    {
        public int TotalDealsCount { get; set; }

        public decimal TimeToClose { get; set; }

        public decimal NetEffectiveRent { get; set; }

        public decimal StartingRent { get; set; }
    }
}
