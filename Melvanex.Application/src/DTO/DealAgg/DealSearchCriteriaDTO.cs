/*
 * Extends the shared search criteria with deal filters: stages, area bounds, lists of ids and
 * cities, and a dead flag. IsEmptyFilter reports whether a request is just the default first page.
 */
using System.Linq;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealSearchCriteriaDTO : SearchCriteriaDTO
    {
        public DealStagesDTO[] Stages { get; set; }

        public int? AreaFrom { get; set; }

        public int? AreaTo { get; set; }

        public int[] SpaceTypes { get; set; }

        public int[] Industries { get; set; }

        public int[] AssetIds { get; set; }

        public bool IsDead { get; set; }

        public string[] Cities { get; set; }

        public int[] Markets { get; set; }

        public int[] LeadUsers { get; set; }

        public int[] DealTypes { get; set; }

        /// <summary>
        /// True only when no area bound is set, every list filter is null or empty, and the
        /// inherited paging and sorting fields hold their defaults: page 1, SortBy "name",
        /// ascending. Stages and IsDead are not checked. SortBy is compared with a case-sensitive
        /// ==, so a value of "Name" gives false.
        /// </summary>
        public bool IsEmptyFilter
        {
            get
            {
                return !AreaFrom.HasValue &&
                       !AreaTo.HasValue &&
                       (SpaceTypes == null || !SpaceTypes.Any()) &&
                       (Industries == null || !Industries.Any()) &&
                       (AssetIds == null || !AssetIds.Any()) &&
                       (Cities == null || !Cities.Any()) &&
                       (Markets == null || !Markets.Any()) &&
                       (LeadUsers == null || !LeadUsers.Any()) &&
                       (DealTypes == null || !DealTypes.Any()) &&
                       PageNumber == 1 &&
                       SortBy == "name" &&
                       SortDirection == SortDirectionDTO.Ascending;
            }
        }
    }
}
