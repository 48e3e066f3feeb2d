/*
 * Names the comment region of a master contract, e.g. id 9 gives "coment_mastercontract_9";
 * readers and CacheService must use this exact string.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class ContractCommentRegionKey : IRegionKey
    {
        public int MasterContractId { get; }

        public ContractCommentRegionKey(int masterContractId)
        {
            MasterContractId = masterContractId;
        }

        public string RegionKey
        {
            get { return $"coment_mastercontract_{MasterContractId}"; }
        }
    }
}
