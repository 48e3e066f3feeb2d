/*
 * Names one asset's cache region, e.g. id 12 gives "asset_12"; CacheService clears it on asset,
 * client and contract changes.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class AssetRegionKey : IRegionKey
    {
        public int AssetId { get; }

        public AssetRegionKey(int assetId)
        {
            AssetId = assetId;
        }

        public string RegionKey
        {
            get { return $"asset_{AssetId}"; }
        }
    }
}
