using System;
using System.Linq;

namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary>
    /// Contract search criteria
    /// </summary>
    public class ContractSearchCriteriaDTO : SearchCriteriaDTO
    {
        /// <summary>
        /// Contract status
        /// </summary>
        public ContractSearchStatus Status { get; set; }
        /// <summary>
        /// Price range min
        /// </summary>
        public decimal? InPlacePriceFrom { get; set; }
        /// <summary>
        /// Price range max
        /// </summary>
        public decimal? InPlacePriceTo { get; set; }
        /// <summary>
        /// Expires from date
        /// </summary>
        public DateTime? ExpiresFrom { get; set; }
        /// <summary>
        /// Expires to date
        /// </summary>
        public DateTime? ExpiresTo { get; set; }
        /// <summary>
        /// Starts from date
        /// </summary>
        public DateTime? StartsFrom { get; set; }
        /// <summary>
        /// Starts to date
        /// </summary>
        public DateTime? StartsTo { get; set; }
        /// <summary>
        /// IDs of the towers
        /// </summary>
        public int[] Towers { get; set; }
        /// <summary>
        /// Office types ids
        /// </summary>
        public int[] OfficeTypes { get; set; }
        /// <summary>
        /// List of industries
        /// </summary>
        public int[] Industires { get; set; }
        /// <summary>
        /// Defines the list of asset ids
        /// that the current user has an access
        /// </summary>
        public int[] AssetIds { get; set; }
        /// <summary>
        /// Client name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// List of cities
        /// </summary>
        public string[] Cities { get; set; }
        /// <summary>
        /// List of markets
        /// </summary>
        public int[] Markets { get; set; }
        /// <summary>
        /// Is empty filter
        /// </summary>
        public bool IsEmptyFilter => 
            !InPlacePriceFrom.HasValue && 
            !InPlacePriceTo.HasValue && 
            !ExpiresFrom.HasValue && 
            !ExpiresTo.HasValue && 
            !StartsFrom.HasValue && 
            !StartsTo.HasValue &&
            (Towers == null || !Towers.Any())&&
            (OfficeTypes == null || !OfficeTypes.Any()) &&
            (Industires == null || !Industires.Any()) &&
            (AssetIds == null || AssetIds.Count() <= 1) &&
            string.IsNullOrEmpty(Name) && 
            (Cities == null || !Cities.Any()) &&
            ( Markets == null || !Markets.Any()) &&
            PageNumber == 1 &&
            SortBy == "endDate" &&
            SortDirection == SortDirectionDTO.Descending;
    }
}
