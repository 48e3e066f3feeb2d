namespace Melvanex.Domain.Aggregates.MasterContractAgg
{
    /// <summary>
    /// Which master contracts a search returns; the values match ContractSearchStatus.
    /// </summary>
    public enum MasterContractSearchCriteriaType
    {
        Active = 0,
        Expired = 1,
        Incoming = 2,
        Archived = 3
    }
}
