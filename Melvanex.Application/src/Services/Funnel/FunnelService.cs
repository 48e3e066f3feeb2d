/*
 * Computes deal funnel statistics over the past year for the given assets, markets and cities. It
 * fetches per-stage totals from the funnel repository, passing the current user context's broker
 * id, then turns them into cumulative counts and percentages of the inquiry total.
 */
using System;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.FunnelAgg;
using Melvanex.Application.Security;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.FunnelAgg;
using Melvanex.Domain.Aggregates.FunnelAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Funnel {
    public class FunnelService : IFunnelService {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IFunnelRepository _funnelRepository;
        private readonly IAssetRepository _assetRepository;
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;

        public FunnelService(IFunnelRepository funnelRepository, IAssetRepository assetRepository, ISecurityService securityService, IUserContext<int> userContext, ITypeAdapter typeAdapter) {
            _funnelRepository = funnelRepository;
            _assetRepository = assetRepository;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
        }

        public async Task<FunnelDealStatsDTO> GetDealStats(int[] assetIds, int[] marketIds, string[] cities)
        {
            Logger.Debug("FunnelService: Getting funnel deal  stats async.");

            var fromDate = DateTime.Now;
            // The window starts one year before the local current time, and the .Date in the next
            // call drops the time of day, so the range begins at midnight a year back.
            fromDate = fromDate.AddYears(-1);
            var dbRes = await _funnelRepository.GetDealStats(fromDate.Date, assetIds, marketIds, cities, _userContext.BrokerId);
            // Each stage count adds every later stage, so it counts deals that reached at least
            // that stage, and each percentage divides by the inquiry total, which is fixed at 100
            // percent. Example: inquiry 10, viewing 2, negotiating 1, under offer 1 and executed 1
            // give viewing 5 (50), negotiating 3 (30), under offer 2 (20) and executed 1 (10).
            // With zero inquiries every percentage is 0, which avoids a divide by zero, while the
            // counts are still filled in.
            return new FunnelDealStatsDTO {
                InquiryPercent = dbRes.TotalInquiryCount == 0 ? 0 : 100,
                ViewingPercent = dbRes.TotalInquiryCount == 0 ? 0 : (dbRes.TotalViewingCount + dbRes.TotalNegotiatingCount+ dbRes.TotalUnderOfferCount+ dbRes.TotalExecutedCount) * 100 / dbRes.TotalInquiryCount,
                ExecutedPercent = dbRes.TotalInquiryCount == 0 ? 0 : dbRes.TotalExecutedCount*100 / dbRes.TotalInquiryCount,
                NegotiatingPercent = dbRes.TotalInquiryCount == 0 ? 0 : (dbRes.TotalNegotiatingCount + dbRes.TotalUnderOfferCount + dbRes.TotalExecutedCount) *100/ dbRes.TotalInquiryCount,
                UnderOfferPercent = dbRes.TotalInquiryCount == 0 ? 0 : (dbRes.TotalUnderOfferCount + dbRes.TotalExecutedCount) * 100 / dbRes.TotalInquiryCount,
                ExecutedCount = dbRes.TotalExecutedCount,
                InquiryCount = dbRes.TotalInquiryCount,
                NegotiatingCount = dbRes.TotalNegotiatingCount + dbRes.TotalUnderOfferCount + dbRes.TotalExecutedCount,
                ViewingCount = dbRes.TotalViewingCount + dbRes.TotalNegotiatingCount + dbRes.TotalUnderOfferCount + dbRes.TotalExecutedCount,
                UnderOfferCount = dbRes.TotalUnderOfferCount + dbRes.TotalExecutedCount
            };
        }
    }
}
