namespace Melvanex.Application.DTO.ContractAgg
{
    public enum ContractSearchStatus
    {
        /// <summary>
        /// Numeric values are fixed explicitly, so stored or sent numbers stay stable if members
        /// are reordered.
        /// </summary>
        InPlace = 0, //Current and no expiration options
        Expired  = 1, //Contract ended date beore current date
        InComing = 2, //Contract started date after current date
        Archived = 3
    }
}
