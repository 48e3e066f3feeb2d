/*
 * Loads one stacking plan for an asset object and returns it as a DTO. It first looks up the
 * object through a visibility specification that takes the current user's broker id, then throws
 * if nothing is found. Next it runs the read-stacking-plan permission check on the found object.
 * Only then does it fetch the plan from the repository and map the domain plan to a DTO; this
 * order keeps unfound objects from reaching the permission check or the plan load.
 */
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.StackingPlanAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.AssetObjectAgg;
using Melvanex.Domain.Specifications;
using Melvanex.DataAccess.Repositories.StackingPlanAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.StackingPlan
{
    public class StackingPlanService : IStackingPlanService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IAssetObjectRepository _assetObjectRepository;

        private readonly IStackingPlanRepository _stackingPlanRepository;

        public StackingPlanService(IAssetObjectRepository assetObjectRepository, IStackingPlanRepository stackingPlanRepository, ISecurityService securityService, IUserContext<int> userContext, ITypeAdapter typeAdapter)
        {
            _assetObjectRepository = assetObjectRepository;
            _stackingPlanRepository = stackingPlanRepository;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
        }

        public async Task<StackingPlanDTO> GetStackingPlanAsync(int assetId, int assetObjectId)
        {
            Logger.Debug($"StackingPlanService: Getting stack plan for asset Id {assetId} object Id {assetObjectId}");

            // The broker id from the user context goes into the specification, so the lookup
            // depends on who is calling and not only on the two ids.
            var assetObject = await
                _assetObjectRepository.FindSingleAsync(
                    AssetObjectSpecification.VisibleByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                    AssetSpecifications.Sorted.ById(true));

            // A null result stops here with NotFoundException naming both ids, before any
            // permission check or plan fetch.
            if (assetObject == null)
            {
                throw new NotFoundException($"Unable to find object id {assetObjectId} under asset Id {assetId}");
            }

            // The check needs the loaded object, so it must follow the lookup; its return value is
            // not used.
            _securityService.CanDo(AssetAgg.ReadStackingPlan, assetObject);

            // The plan is fetched by the two ids passed in, not read from the loaded asset object.
            var stackingPlan = await _stackingPlanRepository.Get(assetId, assetObjectId);

            return _typeAdapter.Create<Domain.Aggregates.StackingPlanAgg.StackingPlan, StackingPlanDTO>(stackingPlan);
        }
    }
}
