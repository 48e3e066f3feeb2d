/*
 * Abstract base holding the sort field, sort direction and paging values that search criteria
 * share.
 */
namespace Melvanex.Application.DTO
{
    public abstract class SearchCriteriaDTO
    {
        public string SortBy { get; set; }

        public int SortDirection { get; set; }

        public int PageNumber { get; set; }

        public int PageSize { get; set; }
    }
}
