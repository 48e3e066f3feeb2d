/*
 * Turns the broker's list views into spreadsheet streams: deals by stage, spaces by availability,
 * master contracts by search type, and marketplace clients by view. Every public export follows
 * one path. It queries a repository scoped to the current broker id and maps each result to a flat
 * row DTO whose cells are mostly preformatted strings. It then picks a heading map by the user's
 * locale, builds an ExportDataTemplate column by column, and passes template and rows to the
 * export engine. The user context is the only per-request state read, and the static heading maps
 * are never changed after initialisation.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.ExportData;
using Melvanex.Application.DTO.MarketplaceAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Security;
using Melvanex.Application.Services.Deal;
using Melvanex.Application.Services.Industry;
using Melvanex.Application.Services.SpaceType;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.ContractAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.ExportDataAgg;
using Melvanex.DataAccess.Repositories.MarketplaceAgg;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.LocaleAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Infrastructure.Export;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.ExportData
{
    /// <summary>
    /// Builds one spreadsheet stream per list view. Each export queries the data for the current
    /// broker, flattens each row to display text, then hands rows and a column template to the
    /// export engine.
    /// </summary>
    public class ExportDataService : IExportDataService
    {
        /// <summary>
        /// Shared by every instance of the service. Only the three deal exports write to it, one
        /// debug line each on entry.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// Consulted only by the deal and marketplace-client exports, through CanDo with the
        /// activity that matches the list being exported.
        /// </summary>
        private readonly ISecurityService _securityService;
        /// <summary>
        /// Supplies BrokerId, which scopes every query in this class, and LocaleId, which picks
        /// each heading map. LocaleId is also handed to the deal, space and marketplace queries,
        /// but not to the contract queries.
        /// </summary>
        private readonly Context.IUserContext<int> _userContext;       
        private readonly ITypeAdapter _typeAdapter;
        /// <summary>
        /// Receives each finished template and row list. The Stream it returns is what every public
        /// method hands back to its caller.
        /// </summary>
        private readonly IExportDataEngine _exportEngine;
        private readonly IDealRepository _dealRepository;
        /// <summary>
        /// Serves the three space exports. They make the same FindByCriteriaAsync call and differ
        /// only in the availability constant passed third.
        /// </summary>
        private readonly IFullSpaceRepository _spaceRepository;
        /// <summary>
        /// Supplies the localized space type names. Each space export fetches the list again and
        /// indexes it by Value for its own rows.
        /// </summary>
        private readonly ISpaceTypeService _spaceTypeService;
        private readonly IIndustryService _industryService;
        private readonly IDealService _dealService;
        /// <summary>
        /// Each contract export calls it twice: first for the contracts of one search type, then
        /// for the spaces of exactly those contracts.
        /// </summary>
        private readonly IContractRepository _contractRepository;
        /// <summary>
        /// Offers one query per client view (active, past and all). The three client exports are
        /// otherwise the same.
        /// </summary>
        private readonly IMarketplaceClientRepository _marketplaceClientRepository;
        /// <summary>
        /// Runs the deal query behind the three deal exports. The stage id array passed second is
        /// what tells those exports apart.
        /// </summary>
        private readonly IExportDataRepository _exportDataRepository;

        /// <summary>
        /// Only assigns fields. The parameter marketplaceRepository is stored in
        /// _marketplaceClientRepository, and every other parameter goes to the field of the
        /// matching name.
        /// </summary>
        public ExportDataService(
            ISecurityService securityService,
            Context.IUserContext<int> userContext,
            IDealRepository dealRepository,
            IExportDataRepository exportDataRepository,
            ITypeAdapter typeAdapter,
            IExportDataEngine exportEngine,
            IFullSpaceRepository spaceRepository,
            ISpaceTypeService spaceTypeService,
            IIndustryService industryService,
            IDealService dealService,
            IContractRepository contractRepository,
            IMarketplaceClientRepository marketplaceRepository)
        {
            _securityService = securityService;
            _userContext = userContext;
            _dealRepository = dealRepository;
            _dealService = dealService;
            _exportDataRepository = exportDataRepository;
            _typeAdapter = typeAdapter;
            _exportEngine = exportEngine;
            _spaceRepository = spaceRepository;
            _spaceTypeService = spaceTypeService;
            _industryService = industryService;
            _contractRepository = contractRepository;
            _marketplaceClientRepository = marketplaceRepository;
        }

        /// <summary>
        /// Exports deals in the four open stages (inquiry, negotiation, viewing and under offer) as
        /// one sheet that includes a tenant address column. The filters in criteria go to the
        /// repository unchanged, and sorting happens there too, so the rows keep the returned
        /// order.
        /// </summary>
        public async Task<Stream> ExportActiveDealData(DealSearchCriteriaDTO criteria)
        {
            // Written before the permission check, so it is logged for every call, including
            // refused ones.
            Logger.Debug($"{nameof(ExportDataService)}: Export active deals by criteria async");

            // The permission check runs before any data is read, so a refused caller triggers no
            // query.
            _securityService.CanDo(Activities.DealAgg.ListDeals);

            // The arguments are positional, so keep their order matched to the repository
            // signature. Swapping two neighbouring arguments of the same type would still compile.
            // The stage ids are the enum values cast to int, and ToList materialises the awaited
            // result before the loop.
            var deals = (await _exportDataRepository.GetDeals(_userContext.BrokerId, new[] {(int)DealStages.Inquiry, (int)DealStages.Negotiation, (int)DealStages.Viewing, (int)DealStages.UnderOffer}, criteria.SpaceTypes,
                                      criteria.Industries, criteria.AreaFrom, criteria.AreaTo, criteria.AssetIds, criteria.SortBy, criteria.SortDirection,
                                      _userContext.LocaleId, criteria.Markets, criteria.Cities)).ToList();

            // A typed list of rows. It is turned into a list of object only at the final engine
            // call.
            var resultItems = new List<ExportActiveDealDTO>();

            // One row per returned deal, in query order. Nothing is filtered or merged here, so an
            // empty result still gives the engine the full template with an empty row list.
            foreach (var t in deals)
            {
                // RentableArea shows a range only when both bounds are set. Otherwise it falls
                // back to the discrete area, even if one bound exists. For example, min 100 and
                // max 250 give "100 - 250 m²", while min 100, no max and discrete 180 give "180
                // m²". A null discrete value interpolates as empty, which leaves just " m²". The
                // list cells join names with ", ": a null collection leaves the cell null and an
                // empty one gives "". Markets and Representatives read the nested Market.Name and
                // Details.Name, so those must be loaded.
                var deal = new ExportActiveDealDTO
                {
                    RentableArea = t.RentableAreaMin == null || t.RentableAreaMax == null
                ? $"{t.RentableAreaDiscrete} m²"
                : $"{t.RentableAreaMin} - {t.RentableAreaMax} m²",
                    RentableTypes = t.SpaceTypes != null ? string.Join(", ", t.SpaceTypes.Select(st => st.Name)) : null,
                    TenantName = t.TenantName,
                    TenantAddress = GetAddressString(t.TenantCity, t.TenantStreet, t.TenantStreetAddress),
                    Stage = t.Stage,
                    Type = t.DealType,
                    Industry = t.Industry,
                    StartDate = t.StartDate,
                    ContractLeaseEnd = t.ContractLeaseEnd,
                    Markets = t.Markets != null ? string.Join(", ", t.Markets.Select(m => m.Market.Name)) : null,
                    Representatives = t.Representatives != null ? string.Join(", ", t.Representatives.Select(r => r.Details.Name)) : null,
                    Website = t.Website,
                    Notes = t.Notes
                };

                resultItems.Add(deal);
            }

            // LocaleId 2 selects the German headings; any other value falls back to English. Each
            // key used below must exist in both maps, or the indexer throws KeyNotFoundException.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanActiveDealsExportFields : EnglishActiveDealsExportFields;
            // A fresh template on every call. Nothing is cached between exports, so changing a
            // column here affects only this sheet.
            var template = new ExportDataTemplate();
            // Columns appear in the order they are added. PropertyName must match a property on
            // the row DTO, and the width is in the export engine's units.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TenantName"], PropertyName = "TenantName", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            // The joined space type names come from the deal result itself, not from the localized
            // type lookup that the space exports use.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableTypes"], PropertyName = "RentableTypes", ColumnWidth = 15 });
            // The Stage and Type cells carry whatever the repository returned for Stage and
            // DealType. Nothing is translated or mapped here.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Stage"], PropertyName = "Stage", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Type"], PropertyName = "Type", ColumnWidth = 15 });
            // Dates are written through this format string, not as preformatted text as the area
            // and price columns are.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["StartDate"], PropertyName = "StartDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Industry"], PropertyName = "Industry", ColumnWidth = 15 });
            // Filled by GetAddressString. The wider column fits the joined city, street and
            // number.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TenantAddress"], PropertyName = "TenantAddress", ColumnWidth = 30 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Markets"], PropertyName = "Markets", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Website"], PropertyName = "Website", ColumnWidth = 15 });
            // The Contacts heading sits over the comma-joined representative names.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Representatives"], PropertyName = "Representatives", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Notes"], PropertyName = "Notes", ColumnWidth = 15 });

            // Rows are passed as object so one engine serves every DTO type. The caller owns the
            // returned stream.
            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Same flow as the active export, but limited to the executed stage. Rows drop the address
        /// and lease-end fields and add the execution date.
        /// </summary>
        public async Task<Stream> ExportExecutedDealData(DealSearchCriteriaDTO criteria)
        {
            // Entry debug line, written before the permission check as in the active export.
            Logger.Debug($"{nameof(ExportDataService)}: Export executed deals by criteria async");

            // Uses the same ListDeals activity as the other two deal exports.
            _securityService.CanDo(Activities.DealAgg.ListDeals);

            // A one-element stage array selects executed deals only. Every other filter and the
            // sort are passed exactly as in the active export.
            var deals = (await _exportDataRepository.GetDeals(_userContext.BrokerId, new[] { (int)DealStages.Executed }, criteria.SpaceTypes,
                                      criteria.Industries, criteria.AreaFrom, criteria.AreaTo, criteria.AssetIds, criteria.SortBy, criteria.SortDirection,
                                      _userContext.LocaleId, criteria.Markets, criteria.Cities)).ToList();

            var resultItems = new List<ExportExecutedDealDTO>();

            foreach (var t in deals)
            {
                // The area and joined-list cells follow the same rules as the active export.
                // DateExecuted is taken from ExecutedDate and stays a date value, so the
                // dd/MM/yyyy column format applies to it.
                var deal = new ExportExecutedDealDTO
                {
                    RentableArea = t.RentableAreaMin == null || t.RentableAreaMax == null
                ? $"{t.RentableAreaDiscrete} m²"
                : $"{t.RentableAreaMin} - {t.RentableAreaMax} m²",
                    RentableTypes = t.SpaceTypes != null ? string.Join(", ", t.SpaceTypes.Select(st => st.Name)) : null,
                    TenantName = t.TenantName,
                    Stage = t.Stage,
                    Type = t.DealType,
                    Industry = t.Industry,
                    StartDate = t.StartDate,
                    DateExecuted = t.ExecutedDate,
                    Markets = t.Markets != null ? string.Join(", ", t.Markets.Select(m => m.Market.Name)) : null,
                    Representatives = t.Representatives != null ? string.Join(", ", t.Representatives.Select(r => r.Details.Name)) : null,
                    Website = t.Website,
                    Notes = t.Notes
                };

                // Rows are appended in the order the query returned them.
                resultItems.Add(deal);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanExecutedDealsExportFields : EnglishExecutedDealsExportFields;
            // Twelve columns. The German executed map must carry each of their keys.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TenantName"], PropertyName = "TenantName", ColumnWidth = 40 });
            // DateExecuted comes second here, straight after the company name.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["DateExecuted"], PropertyName = "DateExecuted", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableTypes"], PropertyName = "RentableTypes", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Stage"], PropertyName = "Stage", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Type"], PropertyName = "Type", ColumnWidth = 15 });
            // A second date column. Both dates in this sheet use the same dd/MM/yyyy pattern.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["StartDate"], PropertyName = "StartDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Industry"], PropertyName = "Industry", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Markets"], PropertyName = "Markets", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Website"], PropertyName = "Website", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Representatives"], PropertyName = "Representatives", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Notes"], PropertyName = "Notes", ColumnWidth = 15 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Builds the dead-deals sheet. Unlike the other two deal exports, it passes an empty stage
        /// array to GetDeals rather than any stage id. Rows carry outcome, reason and dead-stage
        /// notes in place of stage and start date.
        /// </summary>
        public async Task<Stream> ExportDeadDealData(DealSearchCriteriaDTO criteria)
        {
            // Entry debug line, logged before the permission check like the other deal exports.
            Logger.Debug($"{nameof(ExportDataService)}: Export dead deals by criteria async");

            // Same permission activity as the open and executed deal sheets.
            _securityService.CanDo(Activities.DealAgg.ListDeals);

            // All
            var deals = (await _exportDataRepository.GetDeals(_userContext.BrokerId, new int[] { }, criteria.SpaceTypes,
                                      criteria.Industries, criteria.AreaFrom, criteria.AreaTo, criteria.AssetIds, criteria.SortBy, criteria.SortDirection,
                                      _userContext.LocaleId, criteria.Markets, criteria.Cities)).ToList();

            var resultItems = new List<ExportDeadDealDTO>();

            // One row per returned deal, in query order, as in the other deal exports.
            foreach (var t in deals)
            {
                // This row has no Stage or StartDate cells. DateDead, Outcome, Reason and
                // DeadNotes come from the dead-stage fields of each result. The general Notes
                // field is not copied, so DeadNotes is what appears under the "Notes" heading. The
                // area and list cells use the same rules as the active export.
                var deal = new ExportDeadDealDTO
                {
                    RentableArea = t.RentableAreaMin == null || t.RentableAreaMax == null
                ? $"{t.RentableAreaDiscrete} m²"
                : $"{t.RentableAreaMin} - {t.RentableAreaMax} m²",
                    RentableTypes = t.SpaceTypes != null ? string.Join(", ", t.SpaceTypes.Select(st => st.Name)) : null,
                    TenantName = t.TenantName,
                    Type = t.DealType,
                    Industry = t.Industry,
                    DateDead = t.DeadDate,
                    Markets = t.Markets != null ? string.Join(", ", t.Markets.Select(m => m.Market.Name)) : null,
                    Representatives = t.Representatives != null ? string.Join(", ", t.Representatives.Select(r => r.Details.Name)) : null,
                    Website = t.Website,
                    Outcome = t.DealDeadStageOutcome,
                    Reason = t.DealDeadStageReason,
                    DeadNotes = t.DeadNotes
                };

                // Each mapped deal becomes one row. None are skipped.
                resultItems.Add(deal);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanDeadDealsExportFields : EnglishDeadDealsExportFields;
            // Twelve columns, with outcome, reason and notes placed before website and contacts.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TenantName"], PropertyName = "TenantName", ColumnWidth = 40 });
            // The dead date is the only date column in this sheet and uses the dd/MM/yyyy format.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["DateDead"], PropertyName = "DateDead", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableTypes"], PropertyName = "RentableTypes", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Type"], PropertyName = "Type", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Industry"], PropertyName = "Industry", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Markets"], PropertyName = "Markets", ColumnWidth = 15 });
            // Outcome and Reason are written as the repository returned them, with no lookup or
            // translation.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Outcome"], PropertyName = "Outcome", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Reason"], PropertyName = "Reason", ColumnWidth = 15 });
            // DeadNotes gets a wider column than the other text fields.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["DeadNotes"], PropertyName = "DeadNotes", ColumnWidth = 25 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Website"], PropertyName = "Website", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Representatives"], PropertyName = "Representatives", ColumnWidth = 15 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Exports every space that matches the criteria, whatever its availability, with tenant,
        /// rent and expiry from the current contract. It combines the space query, the localized
        /// type lookup, the asking-price helper and the availability rule into ten columns. It
        /// writes no log line.
        /// </summary>
        public async Task<Stream> ExportAllUnitsData(SpaceSearchCriteriaRequest criteria)
        {
            // The search availability fixes which spaces this sheet holds. The remaining criteria narrow
            // it, and the broker id always scopes it. Criteria.Status is passed as an int, or null
            // when unset.
            var spaces = await _spaceRepository.FindByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, (int)SpaceSearchAvailabilities.All,
                criteria.Status == null ? (int?)null : (int)criteria.Status, criteria.AreaFrom, criteria.AreaTo, criteria.AskingPriceFrom,
                criteria.AskingPriceTo, criteria.InPlacePriceFrom, criteria.InPlacePriceTo, criteria.ContractExpirationDateFrom, criteria.ContractExpirationDateTo,
                criteria.FloorFrom, criteria.FloorTo, criteria.Towers, criteria.OfficeTypes, criteria.Cities, criteria.Markets, _userContext.LocaleId, criteria.SortBy, criteria.SortDirection);
            var resultItems = new List<ExportAllUnitsDTO>();

            // Space types are keyed by Value for lookup per row. Duplicate Values would make
            // ToDictionary throw. A type missing from the map leaves the Type cell empty rather
            // than failing.
            var spaceTypes = (await _spaceTypeService.GetLocalizedSpaceTypesAsync()).ToDictionary(t => t.Value, t => t);

            // Each space yields exactly one row, in the order returned by the query.
            foreach (var t in spaces)
            {
                // Cells whose source is missing are simply left unset. A space without a tower or
                // floor gets empty Tower and Floor cells instead of an error.
                var item = new ExportAllUnitsDTO();
                if (t.AssetObject != null)
                    item.Tower = t.AssetObject.Name;
                if (t.Floor != null)
                    item.Floor = t.Floor.Number;
                // Uses default formatting under the current culture, unlike the "N2" used for
                // contract areas. For example, 120.5 gives "120.5 m²" under an English culture and
                // is not padded to two decimals.
                item.RentableArea = $"{t.RentableArea} m²";
                // One of "From x €/m²", "To y €/m²", "x - y €/m²" or "--", depending on which
                // bounds are set.
                item.AskingPrice = GetSpaceAskingPrice(t);
                // Space types missing from the localized list are left blank.
                if (spaceTypes.ContainsKey(t.Type))
                    item.Type = spaceTypes[t.Type].Text;
                // "Immediate" needs the space marked available and either no date or a date on or
                // before now. Any other dated space shows its date as dd/MM/yyyy, even when
                // IsAvailable is false. Undated unavailable spaces show "Not Available". The texts
                // are fixed English, whatever the locale.
                item.Availability = t.IsAvailable && (!t.AvailabilityDate.HasValue || (t.AvailabilityDate.HasValue && t.AvailabilityDate.Value.Date <= DateTime.Now)) ? "Immediate" : (t.AvailabilityDate.HasValue ? t.AvailabilityDate.Value.ToString("dd/MM/yyyy") : "Not Available");
                // Rent, expiry and tenant come from the current contract only. A vacant space
                // leaves these cells empty. A present contract needs MasterContract and Client
                // loaded, or these reads throw.
                if (t.Contract != null)
                {
                    // Default number formatting again, so a stored 18.5 gives "18.5 €/m²".
                    item.InPlaceRent = $"{t.Contract.SpaceMonthlyRentCostPerMeter} €/m²";
                    // Kept as a date value so the template's dd/MM/yyyy format applies to it.
                    item.ExpirationDate = t.Contract.MasterContract.EndsAt;
                    // The tenant is the name of the master contract's client, not a field of the
                    // space.
                    item.Tenant = t.Contract.MasterContract.Client.Name;
                }
                // Unit label prefers the numeric number and falls back to the text number.
                item.Unit = t.NumericNumber == null ? t.TextNumber : t.NumericNumber.Value.ToString();
                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanAllUnitsExportFields : EnglishAllUnitsExportFields;
            // Ten columns, in the order tower, floor, unit, area, type, tenant, asking price,
            // rent, expiry and availability.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tower"], PropertyName = "Tower", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Floor"], PropertyName = "Floor", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Unit"], PropertyName = "Unit", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Type"], PropertyName = "Type", ColumnWidth = 15 });
            // Tenant is widened to 30 to fit client names.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tenant"], PropertyName = "Tenant", ColumnWidth = 30 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["AskingPrice"], PropertyName = "AskingPrice", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["InPlaceRent"], PropertyName = "InPlaceRent", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ExpirationDate"], PropertyName = "ExpirationDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            // Availability is text ("Immediate", a formatted date or "Not Available"), so no
            // ColumnFormat is set for it.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Availability"], PropertyName = "Availability", ColumnWidth = 15 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Exports the spaces found with the available setting. Rows add vacancy days from
        /// CalculateVacantDays and leave out tenant, rent and expiry. Availability text follows the
        /// same rule as the all-units export.
        /// </summary>
        public async Task<Stream> ExportAvailabilitiesData(SpaceSearchCriteriaRequest criteria)
        {
            // Same query as the all-units export, with the availability set to available.
            var spaces = await _spaceRepository.FindByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, (int)SpaceSearchAvailabilities.Available,
                criteria.Status == null ? (int?)null : (int)criteria.Status, criteria.AreaFrom, criteria.AreaTo, criteria.AskingPriceFrom,
                criteria.AskingPriceTo, criteria.InPlacePriceFrom, criteria.InPlacePriceTo, criteria.ContractExpirationDateFrom, criteria.ContractExpirationDateTo,
                criteria.FloorFrom, criteria.FloorTo, criteria.Towers, criteria.OfficeTypes, criteria.Cities, criteria.Markets, _userContext.LocaleId, criteria.SortBy, criteria.SortDirection);
            var resultItems = new List<ExportAvailabilitiesDTO>();

            // Rebuilt for this call, with the same duplicate-key and missing-type behaviour as in
            // the all-units export.
            var spaceTypes = (await _spaceTypeService.GetLocalizedSpaceTypesAsync()).ToDictionary(t => t.Value, t => t);

            foreach (var t in spaces)
            {
                var item = new ExportAvailabilitiesDTO();
                // Tower and Floor stay empty when the space lacks them.
                if (t.AssetObject != null)
                    item.Tower = t.AssetObject.Name;
                if (t.Floor != null)
                    item.Floor = t.Floor.Number;
                // Space types missing from the localized list are left blank.
                if (spaceTypes.ContainsKey(t.Type))
                    item.Type = spaceTypes[t.Type].Text;
                // Same availability rule as the all-units export. Keep the two in step so both
                // sheets agree on one space.
                item.Availability = t.IsAvailable && (!t.AvailabilityDate.HasValue || (t.AvailabilityDate.HasValue && t.AvailabilityDate.Value.Date <= DateTime.Now)) ? "Immediate" : (t.AvailabilityDate.HasValue ? t.AvailabilityDate.Value.ToString("dd/MM/yyyy") : "Not Available");
                // The same default-culture area text as the all-units export.
                item.RentableArea = $"{t.RentableArea} m²";
                // Computed per row from the space's contracts, which must be loaded with their
                // MasterContract for the result to count.
                item.DaysVacant = CalculateVacantDays(t);
                // The same asking-price text as the all-units sheet, built by the shared helper.
                item.AskingPrice = GetSpaceAskingPrice(t);
                // Always blank in this export; the column is still written so the layout stays
                // fixed.
                item.Viewings = null;
                // The numeric unit number comes first, then the text number. A space with neither
                // leaves Unit null.
                item.Unit = t.NumericNumber == null ? t.TextNumber : t.NumericNumber.Value.ToString();
                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanAvailabilitiesExportFields : EnglishAvailabilitiesExportFields;
            // Nine columns. DaysVacant holds the int? from CalculateVacantDays, so a null gives an
            // empty cell.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tower"], PropertyName = "Tower", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Floor"], PropertyName = "Floor", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Unit"], PropertyName = "Unit", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Type"], PropertyName = "Type", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Availability"], PropertyName = "Availability", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["AskingPrice"], PropertyName = "AskingPrice", ColumnWidth = 15 });
            // Days vacant is written as a plain number, with no format string.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["DaysVacant"], PropertyName = "DaysVacant", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Viewings"], PropertyName = "Viewings", ColumnWidth = 15 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Exports the spaces found with the not-available setting. Rows take tenant, in-place rent
        /// and contract expiry from the current contract, but carry no asking price or availability
        /// text.
        /// </summary>
        public async Task<Stream> ExportUnavailabilitiesData(SpaceSearchCriteriaRequest criteria)
        {
            // Same query as the all-units export, with the availability set to not available.
            var spaces = await _spaceRepository.FindByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, (int)SpaceSearchAvailabilities.NotAvailable,
                criteria.Status == null ? (int?)null : (int)criteria.Status, criteria.AreaFrom, criteria.AreaTo, criteria.AskingPriceFrom,
                criteria.AskingPriceTo, criteria.InPlacePriceFrom, criteria.InPlacePriceTo, criteria.ContractExpirationDateFrom, criteria.ContractExpirationDateTo,
                criteria.FloorFrom, criteria.FloorTo, criteria.Towers, criteria.OfficeTypes, criteria.Cities, criteria.Markets, _userContext.LocaleId, criteria.SortBy, criteria.SortDirection);
            var resultItems = new List<ExportUnavailabilitiesDTO>();

            // The same localized type lookup as the other two space exports, fetched again for
            // this call.
            var spaceTypes = (await _spaceTypeService.GetLocalizedSpaceTypesAsync()).ToDictionary(t => t.Value, t => t);

            foreach (var t in spaces)
            {
                var item = new ExportUnavailabilitiesDTO();
                if (t.AssetObject != null)
                    item.Tower = t.AssetObject.Name;
                if (t.Floor != null)
                    item.Floor = t.Floor.Number;
                // The same default-culture area text as the other space sheets.
                item.RentableArea = $"{t.RentableArea} m²";
                // Space types missing from the localized list are left blank.
                if (spaceTypes.ContainsKey(t.Type))
                    item.Type = spaceTypes[t.Type].Text;
                // Current-contract fields, as in the all-units export; unlet spaces keep them
                // empty.
                if (t.Contract != null)
                {
                    // Rent text uses the same default formatting as the all-units sheet.
                    item.InPlaceRent = $"{t.Contract.SpaceMonthlyRentCostPerMeter} €/m²";
                    item.ExpirationDate = t.Contract.MasterContract.EndsAt;
                    item.Tenant = t.Contract.MasterContract.Client.Name;
                }
                item.Unit = t.NumericNumber == null ? t.TextNumber : t.NumericNumber.Value.ToString();
                resultItems.Add(item);
            }

            // This export takes its headings from the all-units maps. Every key used below exists
            // there, so the lookups succeed.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanAllUnitsExportFields : EnglishAllUnitsExportFields;
            // Eight columns, taking keys from the all-units heading maps. AskingPrice and
            // Availability are not added to this sheet.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tower"], PropertyName = "Tower", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Floor"], PropertyName = "Floor", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Unit"], PropertyName = "Unit", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Type"], PropertyName = "Type", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tenant"], PropertyName = "Tenant", ColumnWidth = 30 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["InPlaceRent"], PropertyName = "InPlaceRent", ColumnWidth = 15 });
            // Expiry keeps the dd/MM/yyyy format used by every date column.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ExpirationDate"], PropertyName = "ExpirationDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Exports active master contracts, one row per contract, with the assets and units its
        /// spaces occupy joined into two cells. Contracts and spaces come from two queries and are
        /// matched in memory by contract id.
        /// </summary>
        public async Task<Stream> ExportInPlaceContractsData(ContractSearchCriteriaDTO criteria)
        {
            // The search type picks active contracts. The list is materialised so it can be walked
            // twice, once for ids and once for rows.
            var contracts = (await _contractRepository.FindByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, (int)MasterContractSearchCriteriaType.Active,
                criteria.InPlacePriceFrom, criteria.InPlacePriceTo, criteria.ExpiresFrom, criteria.ExpiresTo, criteria.StartsFrom, criteria.StartsTo, criteria.Name,
                criteria.Towers, criteria.OfficeTypes, criteria.Industires, criteria.Cities, criteria.Markets, criteria.SortBy, criteria.SortDirection)).ToList();

            // Spaces for every listed contract are loaded in one query by contract id and matched
            // in memory below. This avoids one query per contract. The price, tower, office-type
            // and industry filters are passed again, so a contract can end up with fewer spaces
            // listed than it owns.
            var spaces = (await _contractRepository.FindSpacesWithinContractByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, criteria.InPlacePriceFrom,
                criteria.InPlacePriceTo, criteria.Towers, criteria.OfficeTypes, criteria.Industires, contracts.Select(c => c.Id).ToArray()));

            var resultItems = new List<ExportInPlaceContractsDTO>();

            // Rows follow the contract query's order, which carries criteria.SortBy and
            // SortDirection.
            foreach (var contract in contracts)
            {
                var item = new ExportInPlaceContractsDTO();
                // TenantName is taken straight from the contract result.
                item.Tenant = contract.TenantName;
                // "N2" formats with two decimals and group separators in the current thread
                // culture. For example, 1234.5 gives "1,234.50" under an English culture.
                item.RentableArea = $"{contract.TotalArea.ToString("N2")} m²";
                // Uses the same "N2" culture formatting as the area. For example, 12500 gives
                // "12,500.00 €" under an English culture.
                item.TotalRent = $"{contract.TotalRentCost.ToString("N2")} €";
                // The average cost per square metre as returned in AverageMeterCost, shown with
                // two decimals.
                item.Rent = $"{contract.AverageMeterCost.ToString("N2")} €/m²";
                // Start and end stay date values so the template's dd/MM/yyyy format applies.
                item.ContractStartDate = contract.StartDate;
                item.ContractEndDate = contract.EndDate;

                // Spaces
                var assets = new List<string>();
                // Assets and units are collected in separate lists, and neither depends on the
                // other.
                var units = new List<string>();

                // Spaces are tied to a contract through Contract.MasterContractId. Spaces without
                // a contract never match. The lists keep first-seen order and drop duplicates,
                // since one contract may span several spaces in one tower or repeat a unit label.
                foreach (var space in spaces.Where(s => s.Contract != null && s.Contract.MasterContractId == contract.Id))
                {
                    // A space missing its tower or asset adds no asset entry but still adds its
                    // unit.
                    if (space.AssetObject != null && space.AssetObject.Asset != null)
                    {
                        // The asset label pairs the asset name with the tower name, for example
                        // "Park Plaza - North".
                        var asset = $"{space.AssetObject.Asset.Name} - {space.AssetObject.Name}";
                        // Contains is a linear scan of the list. The list keeps first-seen order,
                        // which the joined cell then shows.
                        if (!assets.Contains(asset))
                            assets.Add(asset);
                    }
                    // Numeric unit numbers take precedence over text ones. A space with neither
                    // adds a null entry, which string.Join writes as an empty item.
                    var unit = space.NumericNumber == null ? space.TextNumber : space.NumericNumber.Value.ToString();
                    // Units are de-duplicated by exact text, so "12" from a numeric number and
                    // "12" stored as text count once.
                    if (!units.Contains(unit))
                        units.Add(unit);
                }

                // Empty lists join to "", so a contract with no matching spaces gets blank Assets
                // and Units cells.
                item.Assets = string.Join(", ", assets);
                item.Units = string.Join(", ", units);

                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanInPlaceContractsExportFields : EnglishInPlaceContractsExportFields;
            // Eight columns. All four contract exports use the same keys and widths.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tenant"], PropertyName = "Tenant", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ContractStartDate"], PropertyName = "ContractStartDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ContractEndDate"], PropertyName = "ContractEndDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TotalRent"], PropertyName = "TotalRent", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Rent"], PropertyName = "Rent", ColumnWidth = 15 });
            // The widest columns hold the joined asset and unit lists.
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Assets"], PropertyName = "Assets", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Units"], PropertyName = "Units", ColumnWidth = 20 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Same steps as the in-place export with the incoming search type. Only the search type
        /// and the heading maps differ.
        /// </summary>
        public async Task<Stream> ExportInComingContractsData(ContractSearchCriteriaDTO criteria)
        {
            // The search type picks incoming contracts. The list is materialised for the id pass
            // and the row pass.
            var contracts = (await _contractRepository.FindByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, (int)MasterContractSearchCriteriaType.Incoming,
                criteria.InPlacePriceFrom, criteria.InPlacePriceTo, criteria.ExpiresFrom, criteria.ExpiresTo, criteria.StartsFrom, criteria.StartsTo, criteria.Name,
                criteria.Towers, criteria.OfficeTypes, criteria.Industires, criteria.Cities, criteria.Markets, criteria.SortBy, criteria.SortDirection)).ToList();

            // One batched lookup, as in the in-place export. The contract ids come from the list
            // just loaded, so only shown contracts are matched.
            var spaces = (await _contractRepository.FindSpacesWithinContractByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, criteria.InPlacePriceFrom,
                criteria.InPlacePriceTo, criteria.Towers, criteria.OfficeTypes, criteria.Industires, contracts.Select(c => c.Id).ToArray()));

            var resultItems = new List<ExportInComingContractsDTO>();

            // One row per incoming contract, in query order.
            foreach (var contract in contracts)
            {
                var item = new ExportInComingContractsDTO();
                item.Tenant = contract.TenantName;
                // Same two-decimal "N2" culture formatting as the in-place export.
                item.RentableArea = $"{contract.TotalArea.ToString("N2")} m²";
                item.TotalRent = $"{contract.TotalRentCost.ToString("N2")} €";
                item.Rent = $"{contract.AverageMeterCost.ToString("N2")} €/m²";
                item.ContractStartDate = contract.StartDate;
                item.ContractEndDate = contract.EndDate;

                // Spaces
                var assets = new List<string>();
                var units = new List<string>();

                // Same per-contract grouping and de-duplication as the in-place export.
                foreach (var space in spaces.Where(s => s.Contract != null && s.Contract.MasterContractId == contract.Id))
                {
                    // A space needs both its tower and that tower's asset loaded to add an asset
                    // label.
                    if (space.AssetObject != null && space.AssetObject.Asset != null)
                    {
                        var asset = $"{space.AssetObject.Asset.Name} - {space.AssetObject.Name}";
                        if (!assets.Contains(asset))
                            assets.Add(asset);
                    }
                    // Same unit-label fallback and exact-text de-duplication as the in-place
                    // export.
                    var unit = space.NumericNumber == null ? space.TextNumber : space.NumericNumber.Value.ToString();
                    if (!units.Contains(unit))
                        units.Add(unit);
                }

                item.Assets = string.Join(", ", assets);
                item.Units = string.Join(", ", units);

                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanInComingContractsExportFields : EnglishInComingContractsExportFields;
            // Columns and widths match the in-place sheet; only the heading map differs.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tenant"], PropertyName = "Tenant", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ContractStartDate"], PropertyName = "ContractStartDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ContractEndDate"], PropertyName = "ContractEndDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TotalRent"], PropertyName = "TotalRent", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Rent"], PropertyName = "Rent", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Assets"], PropertyName = "Assets", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Units"], PropertyName = "Units", ColumnWidth = 20 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Expired-contract sheet: the same two-query flow and row mapping, with the Expired search
        /// type.
        /// </summary>
        public async Task<Stream> ExportExpiredContractsData(ContractSearchCriteriaDTO criteria)
        {
            // The search type picks expired contracts. The list is materialised for the id pass
            // and the row pass.
            var contracts = (await _contractRepository.FindByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, (int)MasterContractSearchCriteriaType.Expired,
                criteria.InPlacePriceFrom, criteria.InPlacePriceTo, criteria.ExpiresFrom, criteria.ExpiresTo, criteria.StartsFrom, criteria.StartsTo, criteria.Name,
                criteria.Towers, criteria.OfficeTypes, criteria.Industires, criteria.Cities, criteria.Markets, criteria.SortBy, criteria.SortDirection)).ToList();

            // One batched lookup for the spaces of the listed expired contracts.
            var spaces = (await _contractRepository.FindSpacesWithinContractByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, criteria.InPlacePriceFrom,
                criteria.InPlacePriceTo, criteria.Towers, criteria.OfficeTypes, criteria.Industires, contracts.Select(c => c.Id).ToArray()));

            var resultItems = new List<ExportExpiredContractsDTO>();

            foreach (var contract in contracts)
            {
                var item = new ExportExpiredContractsDTO();
                item.Tenant = contract.TenantName;
                // Area, total rent and average rent all use the two-decimal culture format.
                item.RentableArea = $"{contract.TotalArea.ToString("N2")} m²";
                item.TotalRent = $"{contract.TotalRentCost.ToString("N2")} €";
                item.Rent = $"{contract.AverageMeterCost.ToString("N2")} €/m²";
                item.ContractStartDate = contract.StartDate;
                item.ContractEndDate = contract.EndDate;

                // Spaces
                var assets = new List<string>();
                var units = new List<string>();

                // Same grouping rule as the other contract exports.
                foreach (var space in spaces.Where(s => s.Contract != null && s.Contract.MasterContractId == contract.Id))
                {
                    if (space.AssetObject != null && space.AssetObject.Asset != null)
                    {
                        var asset = $"{space.AssetObject.Asset.Name} - {space.AssetObject.Name}";
                        if (!assets.Contains(asset))
                            assets.Add(asset);
                    }
                    var unit = space.NumericNumber == null ? space.TextNumber : space.NumericNumber.Value.ToString();
                    if (!units.Contains(unit))
                        units.Add(unit);
                }

                // Asset and unit labels keep the order in which the space query returned them.
                item.Assets = string.Join(", ", assets);
                item.Units = string.Join(", ", units);

                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanExpiredContractsExportFields : EnglishExpiredContractsExportFields;
            // The same eight columns as the other contract sheets.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tenant"], PropertyName = "Tenant", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ContractStartDate"], PropertyName = "ContractStartDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ContractEndDate"], PropertyName = "ContractEndDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TotalRent"], PropertyName = "TotalRent", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Rent"], PropertyName = "Rent", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Assets"], PropertyName = "Assets", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Units"], PropertyName = "Units", ColumnWidth = 20 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Archived-contract sheet: the same two-query flow and row mapping, with the Archived
        /// search type.
        /// </summary>
        public async Task<Stream> ExportArchivedContractsData(ContractSearchCriteriaDTO criteria)
        {
            // The search type picks archived contracts. The list is materialised for the id pass
            // and the row pass.
            var contracts = (await _contractRepository.FindByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, (int)MasterContractSearchCriteriaType.Archived,
                criteria.InPlacePriceFrom, criteria.InPlacePriceTo, criteria.ExpiresFrom, criteria.ExpiresTo, criteria.StartsFrom, criteria.StartsTo, criteria.Name,
                criteria.Towers, criteria.OfficeTypes, criteria.Industires, criteria.Cities, criteria.Markets, criteria.SortBy, criteria.SortDirection)).ToList();

            // One batched lookup for the spaces of the listed archived contracts.
            var spaces = (await _contractRepository.FindSpacesWithinContractByCriteriaAsync(criteria.AssetIds, _userContext.BrokerId, criteria.InPlacePriceFrom,
                criteria.InPlacePriceTo, criteria.Towers, criteria.OfficeTypes, criteria.Industires, contracts.Select(c => c.Id).ToArray()));

            var resultItems = new List<ExportArchivedContractsDTO>();

            // One row per archived contract, in query order.
            foreach (var contract in contracts)
            {
                var item = new ExportArchivedContractsDTO();
                item.Tenant = contract.TenantName;
                item.RentableArea = $"{contract.TotalArea.ToString("N2")} m²";
                item.TotalRent = $"{contract.TotalRentCost.ToString("N2")} €";
                item.Rent = $"{contract.AverageMeterCost.ToString("N2")} €/m²";
                item.ContractStartDate = contract.StartDate;
                item.ContractEndDate = contract.EndDate;

                // Spaces
                var assets = new List<string>();
                var units = new List<string>();

                // Same grouping rule as the other contract exports.
                foreach (var space in spaces.Where(s => s.Contract != null && s.Contract.MasterContractId == contract.Id))
                {
                    // Spaces missing a tower or an asset add no asset label but still add a unit
                    // below.
                    if (space.AssetObject != null && space.AssetObject.Asset != null)
                    {
                        var asset = $"{space.AssetObject.Asset.Name} - {space.AssetObject.Name}";
                        if (!assets.Contains(asset))
                            assets.Add(asset);
                    }
                    // A space with neither number adds a null unit once, and the join writes it as
                    // an empty item.
                    var unit = space.NumericNumber == null ? space.TextNumber : space.NumericNumber.Value.ToString();
                    if (!units.Contains(unit))
                        units.Add(unit);
                }

                item.Assets = string.Join(", ", assets);
                item.Units = string.Join(", ", units);

                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanArchivedContractsExportFields : EnglishArchivedContractsExportFields;
            // The heading map is chosen per locale, as in the other contract sheets.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Tenant"], PropertyName = "Tenant", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ContractStartDate"], PropertyName = "ContractStartDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["ContractEndDate"], PropertyName = "ContractEndDate", ColumnWidth = 15, ColumnFormat = "dd/MM/yyyy" });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["RentableArea"], PropertyName = "RentableArea", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TotalRent"], PropertyName = "TotalRent", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Rent"], PropertyName = "Rent", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Assets"], PropertyName = "Assets", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["Units"], PropertyName = "Units", ColumnWidth = 20 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Exports active marketplace clients as one row per client, holding name, industry, deal
        /// count and total area. LastUpdated is kept as an empty column.
        /// </summary>
        public async Task<Stream> ExportMarkertplaceActiveClientsData(MarketplaceClientSearchCriteriaDTO criteria)
        {
            // The permission check runs before the repository call.
            _securityService.CanDo(Activities.MarketPlaceAgg.ListClients);

            // Filters and sort go to the repository along with LocaleId. The result is enumerated
            // only once, so it is not materialised with ToList.
            var clients = await _marketplaceClientRepository.GetMarketplaceActiveClients(_userContext.BrokerId, criteria.Industries, criteria.Assets,
                                                                                    _userContext.LocaleId, criteria.Markets, criteria.Cities, criteria.SortBy, criteria.SortDirection);
            var resultItems = new List<ExportMarketplaceClientDTO>();

            foreach (var c in clients)
            {
                var item = new ExportMarketplaceClientDTO();
                item.TenantName = c.TenantName;
                item.IndustryName = c.IndustryName;
                // DealsNumber is copied as returned. In this sheet its heading calls it active
                // deals.
                item.DealsNumber = c.DealsNumber;
                // A missing total area is shown as "0 m²" rather than blank, so the column always
                // holds a value.
                item.TotalArea = c.TotalArea.HasValue ? $"{c.TotalArea.Value.ToString("N2")} m²" : "0 m²";
                // Always blank; the column is kept for layout.
                item.LastUpdated = null;

                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanMarketplaceActiveClientsExportFields : EnglishMarketplaceActiveClientsExportFields;
            // Five columns, ending with LastUpdated.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TenantName"], PropertyName = "TenantName", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["IndustryName"], PropertyName = "IndustryName", ColumnWidth = 25 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["DealsNumber"], PropertyName = "DealsNumber", ColumnWidth = 15 });
            // TotalArea is text with two decimals. For example, 1500 gives "1,500.00 m²" under an
            // English culture, and a missing area gives "0 m²".
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TotalArea"], PropertyName = "TotalArea", ColumnWidth = 20 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["LastUpdated"], PropertyName = "LastUpdated", ColumnWidth = 20 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// Past clients: the same row mapping as the active export, fed by
        /// GetMarketplacePastClients.
        /// </summary>
        public async Task<Stream> ExportMarkertplacePastClientsData(MarketplaceClientSearchCriteriaDTO criteria)
        {
            // The permission check runs before the repository call.
            _securityService.CanDo(Activities.MarketPlaceAgg.ListClients);

            // Same argument order as the active-client query.
            var clients = await _marketplaceClientRepository.GetMarketplacePastClients(_userContext.BrokerId, criteria.Industries, criteria.Assets,
                                                                                    _userContext.LocaleId, criteria.Markets, criteria.Cities, criteria.SortBy, criteria.SortDirection);
            var resultItems = new List<ExportMarketplaceClientDTO>();

            foreach (var c in clients)
            {
                var item = new ExportMarketplaceClientDTO();
                item.TenantName = c.TenantName;
                item.IndustryName = c.IndustryName;
                item.DealsNumber = c.DealsNumber;
                // A missing area is shown as "0 m²", as in the active-clients export.
                item.TotalArea = c.TotalArea.HasValue ? $"{c.TotalArea.Value.ToString("N2")} m²" : "0 m²";
                // LastUpdated is left null, as in the other client sheets.
                item.LastUpdated = null;

                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanMarketplacePastClientsExportFields : EnglishMarketplacePastClientsExportFields;
            // The past-client headings label the count and area as past values.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TenantName"], PropertyName = "TenantName", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["IndustryName"], PropertyName = "IndustryName", ColumnWidth = 25 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["DealsNumber"], PropertyName = "DealsNumber", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TotalArea"], PropertyName = "TotalArea", ColumnWidth = 20 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["LastUpdated"], PropertyName = "LastUpdated", ColumnWidth = 20 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        /// <summary>
        /// All clients: the same mapping as the other client exports, fed by
        /// GetMarketplaceAllClients.
        /// </summary>
        public async Task<Stream> ExportMarkertplaceAllClientsData(MarketplaceClientSearchCriteriaDTO criteria)
        {
            // The permission check runs before the repository call.
            _securityService.CanDo(Activities.MarketPlaceAgg.ListClients);

            // Same argument order as the other two client queries.
            var clients = await _marketplaceClientRepository.GetMarketplaceAllClients(_userContext.BrokerId, criteria.Industries, criteria.Assets,
                                                                                    _userContext.LocaleId, criteria.Markets, criteria.Cities, criteria.SortBy, criteria.SortDirection);
            var resultItems = new List<ExportMarketplaceClientDTO>();

            foreach (var c in clients)
            {
                var item = new ExportMarketplaceClientDTO();
                item.TenantName = c.TenantName;
                item.IndustryName = c.IndustryName;
                item.DealsNumber = c.DealsNumber;
                // A missing area is shown as "0 m²", as in the other client exports.
                item.TotalArea = c.TotalArea.HasValue ? $"{c.TotalArea.Value.ToString("N2")} m²" : "0 m²";
                item.LastUpdated = null;

                resultItems.Add(item);
            }

            // LocaleId 2 picks the German headings. Both maps must hold every key used below.
            var fieldsMap = _userContext.LocaleId == (int)Locales.German ? GermanMarketplaceAllClientsExportFields : EnglishMarketplaceAllClientsExportFields;
            // Headings come from the all-clients maps, which label the count and area simply as
            // deals and area.
            var template = new ExportDataTemplate();
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TenantName"], PropertyName = "TenantName", ColumnWidth = 40 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["IndustryName"], PropertyName = "IndustryName", ColumnWidth = 25 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["DealsNumber"], PropertyName = "DealsNumber", ColumnWidth = 15 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["TotalArea"], PropertyName = "TotalArea", ColumnWidth = 20 });
            template.Columns.Add(new ExportDataTemplateField { ColumnName = fieldsMap["LastUpdated"], PropertyName = "LastUpdated", ColumnWidth = 20 });

            return await _exportEngine.ExportData(template, resultItems.Select(t => (object)t).ToList());
        }

        #region Helper methods

        /// <summary>
        /// Builds "city, street number" from parts that may be null. The street joins only when a
        /// city is present. The number joins whenever a street is present. For example, ("Berlin",
        /// "Main St", "12") gives "Berlin, Main St 12", and all-null input gives "".
        /// </summary>
        private string GetAddressString(string city, string street, string streetAddress)
        {
            // A null city becomes "" so the later interpolation never writes the text of a null.
            var result = city ?? "";
            // A city alone passes through unchanged. For example, ("Berlin", null, "12") gives
            // "Berlin", because the number is added only alongside a street.
            if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(street))
                result = $"{result}, {street}";
            if (!string.IsNullOrEmpty(street) && !string.IsNullOrEmpty(streetAddress))
                result = $"{result} {streetAddress}";
            // Never null, since result starts from the city or from "".
            return result;
        }

        /// <summary>
        /// Days a space has stood empty, or null when it is let now. A current contract always
        /// wins, even if older ended contracts exist. Otherwise the count runs from the latest
        /// contract that has already ended. If there is none, it runs from InitialVacantSince. For
        /// example, a last lease that ended ten days before today gives 10.
        /// </summary>
        private int? CalculateVacantDays(FullSpace space)
        {
            // Returns before Contracts is read, so a let space never needs its contract history
            // loaded. Otherwise Contracts must not be null, and each contract's MasterContract is
            // checked for null before EndsAt is read. For example, a space with no contracts and
            // InitialVacantSince at midnight UTC thirty days before today gives 30. An
            // InitialVacantSince that is still in the future gives null.
            if (space.Contract != null)
                return null;

            // Midnight UTC is subtracted from the stored end dates, so an end time later in the
            // day yields one day fewer than the calendar difference.
            var today = DateTime.UtcNow.Date;

            // Last Contract
            var contract = space.Contracts.Where(t => t.MasterContract != null && t.MasterContract.EndsAt < DateTime.UtcNow)
            .OrderByDescending(elem => elem.MasterContract.EndsAt).FirstOrDefault();
            // A null EndsAt fails the "< now" test above, so a chosen contract should always carry
            // a date. The HasValue check still guards the .Value read.
            if (contract != null && contract.MasterContract.EndsAt.HasValue)
                return (today - contract.MasterContract.EndsAt.Value).Days;

            // Initial
            if (space.InitialVacantSince != null && space.InitialVacantSince < DateTime.UtcNow)
                return (today - space.InitialVacantSince.Value).Days;

            // No current contract, no ended one and no usable initial date gives an empty cell,
            // not zero.
            return null;
        }

        /// <summary>
        /// Asking-price text from an optional min and max. Min 20 with no max gives "From 20 €/m²".
        /// No min with max 30 gives "To 30 €/m²". Both give "20 - 30 €/m²". Neither gives "--".
        /// </summary>
        private string GetSpaceAskingPrice(FullSpace space)
        {
            // Numbers use default formatting, so decimals appear as stored. For example, a minimum
            // of 20.5 gives "From 20.5 €/m²".
            if (space.MinAskingPrice.HasValue && !space.MaxAskingPrice.HasValue)
                return $"From {space.MinAskingPrice} €/m²";
            // Only a maximum is set. For example, 30.25 gives "To 30.25 €/m²".
            if (!space.MinAskingPrice.HasValue && space.MaxAskingPrice.HasValue)
                return $"To {space.MaxAskingPrice} €/m²";
            // Reached only with both bounds null once the one-sided cases have returned, so the
            // range format below always has two values.
            if (!space.MinAskingPrice.HasValue || !space.MaxAskingPrice.HasValue)
                return "--";
            // Both bounds are printed in stored order, minimum first, separated by " - ".
            return $"{space.MinAskingPrice} - {space.MaxAskingPrice} €/m²";
        }

        #endregion

        #region Export Fields Maps

        /// <summary>
        /// Heading texts per row property. Keys must match both the PropertyName values used in
        /// templates and the German map.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishActiveDealsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "Company Name"},
                {"RentableArea", "Req Size"},
                {"RentableTypes", "Req Type"},
                {"Stage", "Stage"},
                {"Type", "Type"},
                {"StartDate", "Start Date"},
                {"Industry", "Industry"},
                {"TenantAddress", "Current Location"},
                {"ContractLeaseEnd", "Current Lease Expiration"},
                {"Markets", "Markets"},
                {"Website", "Website"},
                {"Representatives", "Contacts"},
                {"Notes", "Notes"}
            };

        /// <summary>
        /// Must carry the same keys as the English map. A key missing from either map breaks that
        /// locale's export.
        /// </summary>
        private static readonly Dictionary<string, string> GermanActiveDealsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "[DEU] Company Name"},
                {"RentableArea", "[DEU] Req Size"},
                {"RentableTypes", "[DEU] Req Type"},
                {"Stage", "[DEU] Stage"},
                {"Type", "[DEU] Type"},
                {"StartDate", "[DEU] Start Date"},
                {"Industry", "[DEU] Industry"},
                {"TenantAddress", "[DEU] Current Location"},
                {"ContractLeaseEnd", "[DEU] Current Lease Expiration"},
                {"Markets", "[DEU] Markets"},
                {"Website", "[DEU] Website"},
                {"Representatives", "[DEU] Contacts"},
                {"Notes", "[DEU] Notes"}
            };

        /// <summary>
        /// Executed-deal headings. The keys match the twelve columns of the executed template,
        /// including DateExecuted.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishExecutedDealsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "Company Name"},
                {"DateExecuted", "Date executed"},
                {"RentableArea", "Req Size"},
                {"RentableTypes", "Req Type"},
                {"Stage", "Stage"},
                {"Type", "Type"},
                {"StartDate", "Start Date"},
                {"Industry", "Industry"},
                {"Markets", "Markets"},
                {"Website", "Website"},
                {"Representatives", "Contacts"},
                {"Notes", "Notes"}
            };

        /// <summary>
        /// German counterpart of the executed map, with the same twelve keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanExecutedDealsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "[DEU] Company Name"},
                {"DateExecuted", "[DEU] Date executed"},
                {"RentableArea", "[DEU] Req Size"},
                {"RentableTypes", "[DEU] Req Type"},
                {"Stage", "[DEU] Stage"},
                {"Type", "[DEU] Type"},
                {"StartDate", "[DEU] Start Date"},
                {"Industry", "[DEU] Industry"},
                {"Markets", "[DEU] Markets"},
                {"Website", "[DEU] Website"},
                {"Representatives", "[DEU] Contacts"},
                {"Notes", "[DEU] Notes"}
            };

        /// <summary>
        /// Dead-deal headings. The DeadNotes key carries the heading "Notes", the only notes column
        /// in that sheet.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishDeadDealsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "Company Name"},
                {"RentableArea", "Req Size"},
                {"RentableTypes", "Req Type"},
                {"DateDead", "Dead Date"},
                {"Type", "Type"},
                {"Industry", "Industry"},
                {"Markets", "Markets"},
                {"Website", "Website"},
                {"Representatives", "Contacts"},
                {"Outcome", "Outcome"},
                {"Reason", "Reason"},
                {"DeadNotes", "Notes"}
            };

        /// <summary>
        /// German counterpart of the dead-deal map, with the same keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanDeadDealsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "[DEU] Company Name"},
                {"RentableArea", "[DEU] Req Size"},
                {"RentableTypes", "[DEU] Req Type"},
                {"DateDead", "[DEU] Dead Date"},
                {"Type", "[DEU] Type"},
                {"Industry", "[DEU] Industry"},
                {"Markets", "[DEU] Markets"},
                {"Website", "[DEU] Website"},
                {"Representatives", "[DEU] Contacts"},
                {"Outcome", "[DEU] Outcome"},
                {"Reason", "[DEU] Reason"},
                {"DeadNotes", "[DEU] Notes"}
            };

        /// <summary>
        /// Keys must match the availability template and the German map.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishAvailabilitiesExportFields =
            new Dictionary<string, string>
            {
                {"Tower", "Tower"},
                {"Floor", "Floor"},
                {"Unit", "Unit"},
                {"RentableArea", "RentableArea"},
                {"Type", "Type"},
                {"Availability", "Availability"},
                {"AskingPrice", "Asking Price"},
                {"DaysVacant", "Days Vacant"},
                {"Viewings", "Viewings"}
            };

        /// <summary>
        /// German availability headings, with the same nine keys as the English map.
        /// </summary>
        private static readonly Dictionary<string, string> GermanAvailabilitiesExportFields =
          new Dictionary<string, string>
          {
                {"Tower", "[DEU] Tower"},
                {"Floor", "[DEU] Floor"},
                {"Unit", "[DEU] Unit"},
                {"RentableArea", "[DEU] RentableArea"},
                {"Type", "[DEU] Type"},
                {"Availability", "[DEU] Availability"},
                {"AskingPrice", "[DEU] Asking Price"},
                {"DaysVacant", "[DEU] Days Vacant"},
                {"Viewings", "[DEU] Viewings"}
          };

        /// <summary>
        /// Holds the same keys as the all-units map, without AskingPrice and Availability.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishUnavailabilitiesExportFields =
            new Dictionary<string, string>
            {
                {"Tower", "Tower"},
                {"Floor", "Floor"},
                {"Unit", "Unit"},
                {"RentableArea", "RentableArea"},
                {"Type", "Type"},
                {"Tenant", "Tenant"},
                {"InPlaceRent", "In-Place Rent"},
                {"ExpirationDate", "Expiration Date"}
            };

        /// <summary>
        /// German counterpart of the map above, with the same eight keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanUnavailabilitiesExportFields =
          new Dictionary<string, string>
          {
                {"Tower", "[DEU] Tower"},
                {"Floor", "[DEU] Floor"},
                {"Unit", "[DEU] Unit"},
                {"RentableArea", "[DEU] RentableArea"},
                {"Type", "[DEU] Type"},
                {"Tenant", "[DEU] Tenant"},
                {"InPlaceRent", "[DEU] In-Place Rent"},
                {"ExpirationDate", "[DEU] Expiration Date"}
          };

        /// <summary>
        /// Read by both the all-units and the unavailable-spaces exports, so a key renamed here
        /// must still match both templates.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishAllUnitsExportFields =
            new Dictionary<string, string>
            {
                {"Tower", "Tower"},
                {"Floor", "Floor"},
                {"Unit", "Unit"},
                {"RentableArea", "RentableArea"},
                {"Type", "Type"},
                {"Tenant", "Tenant"},
                {"AskingPrice", "Asking Price"},
                {"InPlaceRent", "In-Place Rent"},
                {"ExpirationDate", "Expiration Date"},
                {"Availability", "Availability"}
            };

        /// <summary>
        /// German map read by the same two exports. Its keys must stay identical to the English
        /// all-units map.
        /// </summary>
        private static readonly Dictionary<string, string> GermanAllUnitsExportFields =
          new Dictionary<string, string>
          {
                {"Tower", "[DEU] Tower"},
                {"Floor", "[DEU] Floor"},
                {"Unit", "[DEU] Unit"},
                {"RentableArea", "[DEU] RentableArea"},
                {"Type", "[DEU] Type"},
                {"Tenant", "[DEU] Tenant"},
                {"AskingPrice", "[DEU] Asking Price"},
                {"InPlaceRent", "[DEU] In-Place Rent"},
                {"ExpirationDate", "[DEU] Expiration Date"},
                {"Availability", "[DEU] Availability"}
          };

        /// <summary>
        /// In-place contract headings. The four contract sheets use maps with identical keys, so a
        /// new column needs an entry in all eight contract maps.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishInPlaceContractsExportFields =
            new Dictionary<string, string>
            {
                {"Tenant", "Tenant"},
                {"ContractStartDate", "Start Date"},
                {"ContractEndDate", "End Date"},
                {"RentableArea", "Rentable Area"},
                {"TotalRent", "Total Rent"},
                {"Rent", "Rent"},
                {"Assets", "Assets"},
                {"Units", "Units"}
            };

        /// <summary>
        /// German in-place contract headings, with the same eight keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanInPlaceContractsExportFields =
          new Dictionary<string, string>
          {
                {"Tenant", "[DEU] Tenant"},
                {"ContractStartDate", "[DEU] Start Date"},
                {"ContractEndDate","[DEU] End Date"},
                {"RentableArea", "[DEU] Rentable Area"},
                {"TotalRent", "[DEU] Total Rent"},
                {"Rent", "[DEU] Rent"},
                {"Assets", "[DEU] Assets"},
                {"Units", "[DEU] Units"}
          };

        /// <summary>
        /// Incoming contract headings. The texts match the in-place map key for key.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishInComingContractsExportFields =
            new Dictionary<string, string>
            {
                {"Tenant", "Tenant"},
                {"ContractStartDate", "Start Date"},
                {"ContractEndDate", "End Date"},
                {"RentableArea", "Rentable Area"},
                {"TotalRent", "Total Rent"},
                {"Rent", "Rent"},
                {"Assets", "Assets"},
                {"Units", "Units"}
            };

        /// <summary>
        /// German incoming contract headings, with the same eight keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanInComingContractsExportFields =
          new Dictionary<string, string>
          {
                {"Tenant", "[DEU] Tenant"},
                {"ContractStartDate", "[DEU] Start Date"},
                {"ContractEndDate","[DEU] End Date"},
                {"RentableArea", "[DEU] Rentable Area"},
                {"TotalRent", "[DEU] Total Rent"},
                {"Rent", "[DEU] Rent"},
                {"Assets", "[DEU] Assets"},
                {"Units", "[DEU] Units"}
          };

        /// <summary>
        /// Expired contract headings, with the same keys and texts as the other contract maps.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishExpiredContractsExportFields =
            new Dictionary<string, string>
            {
                {"Tenant", "Tenant"},
                {"ContractStartDate", "Start Date"},
                {"ContractEndDate", "End Date"},
                {"RentableArea", "Rentable Area"},
                {"TotalRent", "Total Rent"},
                {"Rent", "Rent"},
                {"Assets", "Assets"},
                {"Units", "Units"}
            };

        /// <summary>
        /// German expired contract headings, with the same eight keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanExpiredContractsExportFields =
          new Dictionary<string, string>
          {
                {"Tenant", "[DEU] Tenant"},
                {"ContractStartDate", "[DEU] Start Date"},
                {"ContractEndDate","[DEU] End Date"},
                {"RentableArea", "[DEU] Rentable Area"},
                {"TotalRent", "[DEU] Total Rent"},
                {"Rent", "[DEU] Rent"},
                {"Assets", "[DEU] Assets"},
                {"Units", "[DEU] Units"}
          };

        /// <summary>
        /// Archived contract headings, with the same keys and texts as the other contract maps.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishArchivedContractsExportFields =
            new Dictionary<string, string>
            {
                {"Tenant", "Tenant"},
                {"ContractStartDate", "Start Date"},
                {"ContractEndDate", "End Date"},
                {"RentableArea", "Rentable Area"},
                {"TotalRent", "Total Rent"},
                {"Rent", "Rent"},
                {"Assets", "Assets"},
                {"Units", "Units"}
            };

        /// <summary>
        /// German archived contract headings, with the same eight keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanArchivedContractsExportFields =
          new Dictionary<string, string>
          {
                {"Tenant", "[DEU] Tenant"},
                {"ContractStartDate", "[DEU] Start Date"},
                {"ContractEndDate","[DEU] End Date"},
                {"RentableArea", "[DEU] Rentable Area"},
                {"TotalRent", "[DEU] Total Rent"},
                {"Rent", "[DEU] Rent"},
                {"Assets", "[DEU] Assets"},
                {"Units", "[DEU] Units"}
          };

        /// <summary>
        /// DealsNumber and TotalArea are labelled per client view in these maps; the values shown
        /// differ only by which repository query fed them.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishMarketplaceAllClientsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "Company"},
                {"IndustryName", "Industry"},
                {"DealsNumber", "Deals"},
                {"TotalArea", "Area"},
                {"LastUpdated", "Last Updated"}
            };

        /// <summary>
        /// German all-clients headings, with the same five keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanMarketplaceAllClientsExportFields =
          new Dictionary<string, string>
          {
                {"TenantName", "[DEU] Company"},
                {"IndustryName", "[DEU] Industry"},
                {"DealsNumber", "[DEU] Deals"},
                {"TotalArea", "[DEU] Area"},
                {"LastUpdated", "[DEU] Last Updated"}
          };

        /// <summary>
        /// Active-client headings, which label the count and area as active figures.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishMarketplaceActiveClientsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "Company"},
                {"IndustryName", "Industry"},
                {"DealsNumber", "Active Deals"},
                {"TotalArea", "Active Area"},
                {"LastUpdated", "Last Updated"}
            };

        /// <summary>
        /// German active-client headings, with the same five keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanMarketplaceActiveClientsExportFields =
          new Dictionary<string, string>
          {
                {"TenantName", "[DEU] Company"},
                {"IndustryName", "[DEU] Industry"},
                {"DealsNumber", "[DEU] Active Deals"},
                {"TotalArea", "[DEU] Active Area"},
                {"LastUpdated", "[DEU] Last Updated"}
          };

        /// <summary>
        /// Past-client headings, which label the count and area as past figures.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishMarketplacePastClientsExportFields =
            new Dictionary<string, string>
            {
                {"TenantName", "Company"},
                {"IndustryName", "Industry"},
                {"DealsNumber", "Past Deals"},
                {"TotalArea", "Past Area"},
                {"LastUpdated", "Last Updated"}
            };

        /// <summary>
        /// German past-client headings, with the same five keys.
        /// </summary>
        private static readonly Dictionary<string, string> GermanMarketplacePastClientsExportFields =
          new Dictionary<string, string>
          {
                {"TenantName", "[DEU] Company"},
                {"IndustryName", "[DEU] Industry"},
                {"DealsNumber", "[DEU] Past Deals"},
                {"TotalArea", "[DEU] Past Area"},
                {"LastUpdated", "[DEU] Last Updated"}
          };

        #endregion
    }
}
