using Melvanex.Domain.Aggregates.AssetAgg;

namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on assets.
    /// </summary>
    public static class AssetSpecifications
    {
        /// <summary>
        /// Every asset of the broker (any broker when null); archived assets are left out for
        /// everyone but admins.
        /// </summary>
        public static Specification Any(int? brokerId, bool notAdmin)
        {
            var specification = Specification.All().AndIfValue("BrokerId", brokerId);
            return notAdmin ? ExcludeArchived(specification) : specification;
        }

        /// <summary>
        /// The asset with this id and broker (any broker when null); excludeArchived false also
        /// finds an archived asset.
        /// </summary>
        public static Specification ById(int id, int? brokerId, bool excludeArchived = true)
        {
            var specification = Specification.Where("Id", id).AndIfValue("BrokerId", brokerId);
            return excludeArchived ? ExcludeArchived(specification) : specification;
        }

        public static Specification ByNameAndBroker(string name, int brokerId)
        {
            return Specification.Where("Name", name).And("BrokerId", brokerId);
        }

        /// <summary>
        /// An asset other than the one with this id that has the same name under the same broker.
        /// </summary>
        public static Specification AnotherWithNameAndBroker(int id, string name, int brokerId)
        {
            return ByNameAndBroker(name, brokerId).And("Id", CriterionOperator.NotEqual, id);
        }

        private static Specification ExcludeArchived(Specification specification)
        {
            return specification.And("State", CriterionOperator.NotEqual, (int)AssetState.Archive);
        }

        public static class Sorted
        {
            public static Ordering ById(bool descending = false)
            {
                return new Ordering("Id", descending);
            }

            public static Ordering ByName(bool descending = false)
            {
                return new Ordering("Name", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on the landlords linked to an asset.
    /// </summary>
    public static class AssetLandlordSpecifications
    {
        public static Specification ByAssetId(int assetId)
        {
            return Specification.Where("AssetId", assetId);
        }

        public static class Sorted
        {
            public static Ordering ById(bool descending = false)
            {
                return new Ordering("Id", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on asset objects (towers, buildings of an asset).
    /// </summary>
    public static class AssetObjectSpecification
    {
        public static Specification ByIdAndAssetId(int id, int assetId, int? brokerId = null)
        {
            return Specification.Where("Id", id).And("AssetId", assetId).AndIfValue("BrokerId", brokerId);
        }

        public static Specification ByAssetId(int assetId, int? brokerId)
        {
            return Specification.Where("AssetId", assetId).AndIfValue("BrokerId", brokerId);
        }

        /// <summary>
        /// The asset's objects that are shown on the stacking plan.
        /// </summary>
        public static Specification VisibleByAssetId(int assetId, int? brokerId)
        {
            return ByAssetId(assetId, brokerId).And("IsDisplayOnStackingPlan", true);
        }

        /// <summary>
        /// The object with this id, if it belongs to the asset and is shown on the stacking plan.
        /// </summary>
        public static Specification VisibleByIdAndAssetId(int id, int assetId, int? brokerId)
        {
            return ByIdAndAssetId(id, assetId, brokerId).And("IsDisplayOnStackingPlan", true);
        }

        public static class Sorted
        {
            public static Ordering ByName(bool descending = false)
            {
                return new Ordering("Name", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on the floors of an asset object.
    /// </summary>
    public static class FloorSpecifications
    {
        public static Specification ByAssetId(int assetId, int? brokerId)
        {
            return Specification.Where("AssetId", assetId).AndIfValue("BrokerId", brokerId);
        }

        public static Specification ByAssetIdAndObjectId(int assetId, int assetObjectId, int? brokerId = null)
        {
            return ByAssetId(assetId, brokerId).And("AssetObjectId", assetObjectId);
        }

        public static Specification ByIdAndAssetIdAndObjectId(int floorId, int assetId, int assetObjectId, int? brokerId)
        {
            return ByAssetIdAndObjectId(assetId, assetObjectId, brokerId).And("Id", floorId);
        }

        public static class Sorted
        {
            public static Ordering ByOrder(bool descending = false)
            {
                return new Ordering("Order", descending);
            }
        }
    }
}
