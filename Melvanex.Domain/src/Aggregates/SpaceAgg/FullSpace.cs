using System.Collections.Generic;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.AssetObjectAgg;
using Melvanex.Domain.Aggregates.ContractAgg;
using Melvanex.Domain.Aggregates.FloorAgg;
using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Domain.Aggregates.SpaceAgg
{
    /// <summary>
    /// A space with its asset, building, floor and address, the contract leasing it now and all
    /// of its contracts.
    /// </summary>
    public class FullSpace : Space
    {
        public string TenantName { get; set; }

        public Asset Asset { get; set; }

        public AssetObject AssetObject { get; set; }

        public Floor Floor { get; set; }

        public Location Location { get; set; }

        public Contract Contract { get; set; }

        public IEnumerable<Contract> Contracts { get; set; }
    }
}
