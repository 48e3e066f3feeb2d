namespace Melvanex.Application.DTO.ContractAgg
{
    public enum ContractStateDTO
    {
        /// <summary>
        /// Values are implicit, from 0 to 2; inserting a member shifts the stored numbers.
        /// </summary>
        InPlace,  //Current and no expiration options
        Expired,  //Contract ended date before current date
        InComing, //Contract started date after current date
    }
}
