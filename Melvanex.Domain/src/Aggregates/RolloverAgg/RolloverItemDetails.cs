using System;

namespace Melvanex.Domain.Aggregates.RolloverAgg
{
    /// <summary>
    /// A leased space whose contract expires within the period named by Label.
    /// </summary>
    public class RolloverItemDetails
    {
        public string Label { get; set; }

        public DateTime ExpirationDate { get; set; }

        public string TenantName { get; set; }

        public string AssetName { get; set; }

        public string TowerName { get; set; }

        public string FloorNumber { get; set; }

        public string UnitNumber { get; set; }

        public decimal RentableArea { get; set; }
    }
}
