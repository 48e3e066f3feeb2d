namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary> Renewal Strategy DTO </summary>
    public class RenewalStrategyDTO
    {
        /// <summary>
        /// Gets or sets Renewal Strategy Id.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets Renewal Strategy Name.
        /// </summary>
        public string Name { get; set; }
    }
}
