/*
 * Names one deal stage's region, e.g. stage 2 gives "dealstages_2", which begins with the shared
 * "dealstages" name.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class DealStageRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return $"dealstages_{DealStageId}"; }
        }

        public int DealStageId { get; }

        public DealStageRegionKey(int dealStageId)
        {
            DealStageId = dealStageId;
        }
    }
}
