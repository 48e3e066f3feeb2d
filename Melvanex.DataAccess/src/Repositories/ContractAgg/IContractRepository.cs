/*
 * Declares the contract reads on top of the generic IRepository<Contract> operations. They cover a
 * full contract for a locale, spaces within given contracts, the master contract search with its
 * stats, industry stats, the asset of a contract, and contracts by asset, client or space.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ContractAgg;
using Melvanex.Domain.Aggregates.IndustryStatsAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.DataAccess.Repositories.ContractAgg
{
    /// <summary>
    /// Space contracts and searches over master contracts.
    /// </summary>
    public interface IContractRepository : IRepository<Contract>
    {
        Task<ContractExt> GetFullContractById(int contractId, int localeId);

        /// <summary>
        /// Unlike the master contract search, this has no status, date, name, city or market
        /// filters, and it can narrow to given contract ids.
        /// </summary>
        Task<IEnumerable<FullSpace>> FindSpacesWithinContractByCriteriaAsync(int[] assetIds, int? brokerId, decimal? inPlacePriceFrom, decimal? inPlacePriceTo, int[] towers, int[] officeTypes, int[] industries, int[] contractIds);

        /// <summary>
        /// A page of master contracts; pageSize 0 returns all.
        /// </summary>
        Task<IEnumerable<MasterContractSearchResult>> FindByCriteriaAsync(int[] assetIds, int? brokerId, int status, decimal? priceFrom, decimal? priceTo, DateTime? expiresFrom, DateTime? expiresTo, DateTime? startsFrom, DateTime? startsTo, string name, int[] towers, int[] officeTypes, int[] industries, string[] cities, int[] markets, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0);

        /// <summary>
        /// Takes the same filters as FindByCriteriaAsync except cities and markets, and has no
        /// sorting or paging.
        /// </summary>
        Task<ContractStats> GetContractStatsByCriteriaAsync(int[] assetIds, int? brokerId, int status, decimal? priceFrom, decimal? priceTo, DateTime? expiresFrom, DateTime? expiresTo, DateTime? startsFrom, DateTime? startsTo, string name, int[] towers, int[] officeTypes, int[] industries);

        Task<int> GetAssetIdByContractIdAsync(int contractId);

        /// <summary>
        /// Narrows only by broker, assets, cities and markets; the other search filters are not
        /// offered here.
        /// </summary>
        Task<IEnumerable<IndustryStats>> GetIndustryStats(int? brokerId, int localeId, int[] assetIds, string[] cities, int[] markets);

        Task<IEnumerable<Contract>> GetContractsByAssetId(int assetId);

        Task<IEnumerable<Contract>> GetContractsByClientId(int clientId);

        Task<IEnumerable<Contract>> GetContractsBySpaceId(int spaceId);
    }
}
