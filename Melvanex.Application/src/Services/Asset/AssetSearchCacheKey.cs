/*
 * Packs every asset-search input (markets, asset ids, broker, text filters, cities, sort and
 * paging) into one cache key. Each distinct search and each page is therefore cached separately,
 * and CacheKeyBase further scopes the key by the caller's broker and role.
 */
using System.Linq;
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Asset
{
    public class AssetSearchCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;
        private readonly int[] _markets;
        private readonly string[] _cities;
        private readonly string _assetFilter;
        private readonly string _addressFilter;
        private readonly int[] _assets;
        private readonly string _sortOrder;
        private readonly int _sortDirection;
        private readonly int _pageNumber;
        private readonly int _pageSize;

        public AssetSearchCacheKey(int[] markets, string assetFilter, string addressFilter, string[] cities, int[] assets, int? brokerId, string sortOrder, int sortDirection, int pageNumber, int pageSize, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            // Null arrays become empty, so string.Join gets an empty array instead of a null one;
            // a null list and an empty list therefore produce the same key.
            _markets = markets ?? new int[0];
            _cities = cities ?? new string[0];
            _assetFilter = assetFilter;
            _addressFilter = addressFilter;
            _assets = assets ?? new int[0];
            _brokerId = brokerId;
            _sortOrder = sortOrder;
            _sortDirection = sortDirection;
            _pageNumber = pageNumber;
            _pageSize = pageSize;
        }

        protected override string Prefix
        {
            // Arrays are joined with "-" in the order given, so markets {3,7} give "markets_3-7"
            // while {7,3} give a different key; null strings and a null broker leave their
            // segments empty.
            get { return $"assets_broker_{_brokerId}_markets_{string.Join("-", _markets)}_assets_{string.Join("-", _assets)}_filter_{_assetFilter}_address_{_addressFilter}_cities_{string.Join("-", _cities)}_sortBy_{_sortOrder}_sortDirection_{_sortDirection}_page_{_pageNumber}_size_{_pageSize}"; }
        }
    }
}
