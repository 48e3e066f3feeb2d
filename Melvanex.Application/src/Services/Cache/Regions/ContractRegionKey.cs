/*
 * Names one contract's region as "contract_{id}"; the id can be set, and the string is rebuilt on
 * each read.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class ContractRegionKey : IRegionKey
    {
        public int ContractId { get; set; }

        public ContractRegionKey(int id)
        {
            ContractId = id;
        }

        public string RegionKey
        {
            get { return $"contract_{ContractId}"; }
        }
    }
}
