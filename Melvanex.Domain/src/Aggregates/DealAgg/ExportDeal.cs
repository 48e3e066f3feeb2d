/*
 * Holds one deal flattened for export, with texts already in the user's locale, the area as
 * nullable figures, key dates, the dead-stage details and the related space types, markets and
 * representatives.
 */
using System;
using System.Collections.Generic;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A deal as exported: tenant, stage, type and dead-stage texts in the user's locale.
    /// </summary>
    public class ExportDeal
    {
        public string TenantName { get; set; }

        public string TenantCity { get; set; }

        public string TenantStreet { get; set; }

        public string TenantStreetAddress { get; set; }

        public string Website { get; set; }

        public string Industry { get; set; }

        public string Stage { get; set; }

        public string DealType { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// All three area figures are nullable, so a deal can carry one figure, a minimum and
        /// maximum pair, or none.
        /// </summary>
        public decimal? RentableAreaDiscrete { get; set; }

        public decimal? RentableAreaMin { get; set; }

        public decimal? RentableAreaMax { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? ContractLeaseEnd { get; set; }

        public DateTime? ExecutedDate { get; set; }

        /// <summary>
        /// This date and the dead-stage texts below may be null or empty, as they are for live
        /// deals.
        /// </summary>
        public DateTime? DeadDate { get; set; }

        public string DealDeadStageOutcome { get; set; }

        public string DealDeadStageReason { get; set; }

        public string DeadNotes { get; set; }

        public IEnumerable<ExportDealSpaceType> SpaceTypes { get; set; }

        public IEnumerable<DealMarket> Markets { get; set; }

        public IEnumerable<DealRepresentative> Representatives { get; set; }
    }

    /// <summary>
    /// A space type of an <see cref="ExportDeal"/>, by its localized name.
    /// </summary>
    public class ExportDealSpaceType
    {
        /// <summary>
        /// Only the name is kept, so exported space types cannot be matched back to their ids.
        /// </summary>
        public string Name { get; set; }
    }
}
