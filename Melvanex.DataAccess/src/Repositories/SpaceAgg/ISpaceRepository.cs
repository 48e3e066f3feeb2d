/*
 * Declares space reads: a vacancy check for a period, the available spaces of one building, and
 * figures over a filtered search.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.DataAccess.Repositories.SpaceAgg
{
    /// <summary>
    /// Spaces (units).
    /// </summary>
    public interface ISpaceRepository : IRepository<Space>
    {
        /// <summary>
        /// A null endsAt means an open-ended period; contracts of excludeMasterContractId are not
        /// counted as overlaps.
        /// </summary>
        Task<bool> IsSpaceVacant(int spaceId, DateTime startsAt, DateTime? endsAt, int? excludeMasterContractId, int? brokerId);

        Task<IEnumerable<Space>> GetAvailableSpaces(int? brokerId, int assetId, int assetObjectId, int[] spaceTypes);

        /// <summary>
        /// Takes the same filters as the space search, status included.
        /// </summary>
        Task<SpaceStatistic> GetSpaceStatsAsync(int[] assetIds, int? brokerId, int availability, int? status, int? areaFrom, int? areaTo, decimal? askFrom, decimal? askTo, decimal? inPlaceFrom, decimal? inPlaceTo, DateTime? contractExpFrom, DateTime? contractExpTo, int? floorFrom, int? floorTo, int[] towers, int[] officeTypes, string[] cities, int[] markets, int localeId);
    }
}
