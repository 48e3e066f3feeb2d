namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on spaces (units).
    /// </summary>
    public static class SpaceSpecifications
    {
        public static Specification ByIdAndAssetId(int id, int assetId)
        {
            return Specification.Where("Id", id).And("AssetId", assetId);
        }

        public static Specification ByAssetId(int assetId)
        {
            return Specification.Where("AssetId", assetId);
        }

        public static Specification ByAssetIdAndAssetObjectId(int assetId, int assetObjectId)
        {
            return ByAssetId(assetId).And("AssetObjectId", assetObjectId);
        }

        public static Specification ByAssetIdAndAssetObjectIdAndFloorId(int assetId, int assetObjectId, int floorId)
        {
            return ByAssetIdAndAssetObjectId(assetId, assetObjectId).And("FloorId", floorId);
        }

        public static class Sorted
        {
            public static Ordering ByNumber(bool descending = false)
            {
                return new Ordering("NumericNumber", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on spaces read with their asset, object, floor and contract.
    /// </summary>
    public static class FullSpaceSpecifications
    {
        /// <summary>
        /// Spaces on the floor with this number: the numeric one when given, else the text one.
        /// </summary>
        public static Specification ByNumberAndFloor(string textNumber, int? numericNumber, int floorId)
        {
            var specification = Specification.Where("FloorId", floorId);
            return numericNumber.HasValue
                ? specification.And("NumericNumber", numericNumber.Value)
                : specification.And("TextNumber", textNumber);
        }

        public static Specification ByIdAndAssetId(int id, int assetId)
        {
            return Specification.Where("Id", id).And("AssetId", assetId);
        }

        /// <summary>
        /// A space other than the one with this id that has the same number on the floor.
        /// </summary>
        public static Specification AnotherWithNumberAndFloor(int id, string textNumber, int? numericNumber, int floorId)
        {
            return ByNumberAndFloor(textNumber, numericNumber, floorId).And("Id", CriterionOperator.NotEqual, id);
        }

        public static class Sorted
        {
            public static Ordering ById(bool descending = false)
            {
                return new Ordering("Id", descending);
            }

            public static Ordering ByNumber(bool descending = false)
            {
                return new Ordering("NumericNumber", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on localized space type names; Id is the space type id.
    /// </summary>
    public static class SpaceTypeLocaleSpecifications
    {
        public static Specification ByLocaleId(int localeId)
        {
            return Specification.Where("LocaleId", localeId);
        }

        public static Specification ByIdAndLocaleId(int spaceTypeId, int localeId)
        {
            return Specification.Where("Id", spaceTypeId).And("LocaleId", localeId);
        }

        public static class Sorted
        {
            public static Ordering ById(bool descending = false)
            {
                return new Ordering("Id", descending);
            }
        }
    }
}
