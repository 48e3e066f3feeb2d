namespace Melvanex.Application.DTO
{
    /// <summary>
    /// Values of the int SearchCriteriaDTO.SortDirection that repositories take as sortDirection.
    /// </summary>
    public static class SortDirectionDTO
    {
        public const int Ascending = 0;
        public const int Descending = 1;
    }
}
