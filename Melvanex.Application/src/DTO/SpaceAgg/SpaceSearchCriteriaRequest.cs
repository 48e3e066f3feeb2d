/*
 * Holds the filters for a space search on top of the paging and sorting that come from
 * SearchCriteriaDTO. Ranges are paired From/To values, and towers, office types, assets, cities
 * and markets are arrays. IsEmptyFilter reads these together with the inherited PageNumber, SortBy
 * and SortDirection to tell whether the request is the default search.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceSearchCriteriaRequest : SearchCriteriaDTO
    {
        /// <summary>
        /// Availability is not nullable and IsEmptyFilter never reads it, so no value of it stops a
        /// request from counting as empty.
        /// </summary>
        public SpaceSearchAvailabilities Availability { get; set; }
        public SpaceSearchStatuses? Status { get; set; }

        /// <summary>
        /// Null leaves a bound unset, and IsEmptyFilter treats either bound of any pair being set
        /// as a filter.
        /// </summary>
        public int? AreaFrom { get; set; }
        public int? AreaTo { get; set; }

        public decimal? AskingPriceFrom { get; set; }
        public decimal? AskingPriceTo { get; set; }

        public decimal? InPlacePriceFrom { get; set; }
        public decimal? InPlacePriceTo { get; set; }

        public DateTime? ContractExpirationDateFrom { get; set; }
        public DateTime? ContractExpirationDateTo { get; set; }

        public int? FloorFrom { get; set; }
        public int? FloorTo { get; set; }
        public int[] Towers { get; set; }
        public int[] OfficeTypes { get; set; }
        /// <summary>
        /// A single asset id still counts as the default search: [7] gives true, but [7, 9] gives
        /// false.
        /// </summary>
        public int[] AssetIds { get; set; }
        public string[] Cities { get; set; }
        public int[] Markets { get; set; }
        
        /// <summary>
        /// True only for the default search: no ranges or list filters, at most one asset, no
        /// status, page 1, sorted by asset ascending.
        /// </summary>
        public bool IsEmptyFilter
        {
            get
            {
                // Null and empty arrays count alike. SortBy uses the ordinal, case-sensitive
                // string ==, so "Asset" gives false.
                return !InPlacePriceFrom.HasValue &&
                       !InPlacePriceTo.HasValue &&
                       !AreaFrom.HasValue &&
                       !AreaTo.HasValue &&
                       !FloorFrom.HasValue &&
                       !FloorTo.HasValue &&
                       !AskingPriceFrom.HasValue &&
                       !AskingPriceTo.HasValue &&
                       !ContractExpirationDateFrom.HasValue &&
                       !ContractExpirationDateTo.HasValue &&
                       (Towers == null || !Towers.Any()) &&
                       (OfficeTypes == null || !OfficeTypes.Any()) &&
                       (AssetIds == null || AssetIds.Count() <= 1) &&
                       (Cities == null || !Cities.Any()) &&
                       (Markets == null || !Markets.Any()) &&
                       !Status.HasValue &&
                       PageNumber == 1 &&
                       SortBy == "asset" &&
                       SortDirection == SortDirectionDTO.Ascending;
            }
        }
    }
}
