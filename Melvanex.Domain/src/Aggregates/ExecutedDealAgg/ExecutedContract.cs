namespace Melvanex.Domain.Aggregates.ExecutedDealAgg
{
    /// <summary>
    /// A space leased by an executed deal, as it stood on the day of execution.
    /// </summary>
    public class ExecutedContract
    {
        public int Id { get; set; }

        public int ExecutedMasterContractId { get; set; }

        public int ContractId { get; set; }

        public int SpaceId { get; set; }

        public int SpaceTypeId { get; set; }

        public decimal RentableArea { get; set; }

        public decimal InPlaceRent { get; set; }
    }
}
