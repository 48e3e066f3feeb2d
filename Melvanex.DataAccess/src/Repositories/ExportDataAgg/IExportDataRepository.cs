/*
 * Declares a single read that returns the deal rows for exports. It takes every list filter, a
 * sort column with its direction and a locale in one call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.ExportDataAgg
{
    /// <summary>
    /// Deal rows for the exports.
    /// </summary>
    public interface IExportDataRepository
    {
        Task<IEnumerable<ExportDeal>> GetDeals(int? brokerId, int[] dealStageIds, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string sortBy, int sortDirection, int localeId, int[] markets, string[] cities);
    }
}
