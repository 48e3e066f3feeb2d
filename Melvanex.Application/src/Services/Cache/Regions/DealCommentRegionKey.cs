/*
 * Names a deal's comment region, e.g. deal 3 gives "comment_deal_3", cleared when a deal comment
 * is created.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class DealCommentRegionKey : IRegionKey
    {
        public int DealId { get; }

        public DealCommentRegionKey(int dealId)
        {
            DealId = dealId;
        }

        public string RegionKey
        {
            get { return $"comment_deal_{DealId}"; }
        }
    }
}
