/*
 * Builds a building's stacking plan from two queries on the same asset and building ids: one for
 * its floors and one for its unarchived spaces with their current lease and tenant. The spaces are
 * grouped by floor id in memory, attached to each floor, and each floor's area is summed from
 * them.
 */
using System.Linq;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Domain.Aggregates.StackingPlanAgg;

namespace Melvanex.DataAccess.Repositories.StackingPlanAgg
{
    /// <summary>
    /// Stacking plans read from floors, spaces, contracts and clients: the building's floors in
    /// order with their unarchived spaces and each space's current lease and tenant.
    /// </summary>
    public class StackingPlanRepository : RepositoryBase, IStackingPlanRepository
    {
        public StackingPlanRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        public async Task<StackingPlan> Get(int assetId, int assetObjectId)
        {
            // One parameter object serves both queries, so the floors and the spaces always come
            // from the same building.
            var keys = new { assetId, assetObjectId };
            // Floors come sorted by their order column, with ties broken by id, and the plan keeps
            // that order.
            var floors = (await QueryAsync<StackingPlanFloor>(
                @"SELECT id AS FloorId, number AS FloorName, ""order"" AS FloorOrder
                  FROM floors WHERE assetid = @assetId AND assetobjectid = @assetObjectId
                  ORDER BY ""order"", id",
                keys).ConfigureAwait(false)).ToList();
            // Spaces without a current lease still appear because the client join is a left join,
            // so their tenant and lease columns are null. The space number is the numeric number
            // as text, else the text number.
            var spaces = (await QueryAsync<SpaceRow>(
                @"SELECT s.floorid AS FloorId, s.id AS SpaceId, COALESCE(s.numericnumber::text, s.textnumber) AS SpaceNumber, s.type AS SpaceType,
                         s.rentablearea AS SpaceArea, s.isavailable AS IsAvailable, s.availabilitydate AS AvailabilityDate,
                         cl.id AS TenantId, COALESCE(cl.shortname, cl.name) AS TenantName, cl.industryid AS IndustryId, cl.location AS Location,
                         cc.startsat AS LeaseStartDate, cc.endsat AS LeaseEndDate, cc.inplacerent AS InPlaceRent
                  FROM spaces s" + SpaceSql.CurrentContractJoin + @"
                  LEFT JOIN clients cl ON cl.id = cc.clientid
                  WHERE s.assetid = @assetId AND s.assetobjectid = @assetObjectId AND NOT s.isarchived
                  ORDER BY s.numericnumber, s.textnumber, s.id",
                keys).ConfigureAwait(false)).ToLookup(s => s.FloorId);
            foreach (var floor in floors)
            {
                // A floor with no spaces gets an empty list, since a lookup returns an empty
                // sequence for a missing key.
                floor.Spaces = spaces[floor.FloorId].Cast<StackingPlanSpace>().ToList();
                // For example, spaces of 120 and 80 give 200, and an empty floor gives 0.
                floor.TotalFloorArea = floor.Spaces.Sum(s => s.SpaceArea);
            }

            return new StackingPlan { AssetObjectId = assetObjectId, Floors = floors };
        }

        /// <summary>
        /// A space with the floor it is on.
        /// </summary>
        private class SpaceRow : StackingPlanSpace
        {
            public int FloorId { get; set; }
        }
    }
}
