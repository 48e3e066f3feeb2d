namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on deals. A null broker id means any broker.
    /// </summary>
    public static class DealSpecifications
    {
        public static Specification ById(int dealId, int? brokerId)
        {
            return Specification.Where("Id", dealId).AndIfValue("BrokerId", brokerId);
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
    /// Conditions and orderings on the options offered in a deal.
    /// </summary>
    public static class DealOptionSpecifications
    {
        public static Specification ById(int id)
        {
            return Specification.Where("Id", id);
        }

        public static Specification ByDealId(int dealId)
        {
            return Specification.Where("DealId", dealId);
        }

        public static class Sorted
        {
            public static Ordering ById(bool descending = false)
            {
                return new Ordering("Id", descending);
            }

            /// <summary>
            /// Options carry no number of their own: they are numbered in the order they were added.
            /// </summary>
            public static Ordering ByNumber(bool descending = false)
            {
                return new Ordering("Id", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on the asset objects of a deal option.
    /// </summary>
    public static class DealOptionObjectSpecifications
    {
        public static Specification ByDealOptionId(int dealOptionId)
        {
            return Specification.Where("DealOptionId", dealOptionId);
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
    /// Conditions on the spaces of a deal option object.
    /// </summary>
    public static class DealOptionSpaceSpecifications
    {
        public static Specification ByDealOptionObjectId(int dealOptionObjectId)
        {
            return Specification.Where("DealOptionObjectId", dealOptionObjectId);
        }
    }

    /// <summary>
    /// Conditions and orderings on the files attached to a deal.
    /// </summary>
    public static class DealAttachmentSpecifications
    {
        public static Specification ByIdAndDealId(int attachmentId, int dealId)
        {
            return Specification.Where("Id", attachmentId).And("DealId", dealId);
        }

        public static Specification ByDealId(int dealId)
        {
            return Specification.Where("DealId", dealId);
        }

        public static class Sorted
        {
            public static Ordering ByUploadDate(bool descending = false)
            {
                return new Ordering("UploadDate", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on the contacts (representatives) linked to a deal.
    /// </summary>
    public static class DealRepresentativeSpecifications
    {
        public static Specification ByDealId(int dealId)
        {
            return Specification.Where("DealId", dealId);
        }

        public static Specification ByDealIdAndRepresentativeType(int dealId, int representativeTypeId)
        {
            return ByDealId(dealId).And("RepresentativeTypeId", representativeTypeId);
        }

        public static Specification ByDealIdAndRepresentativeId(int dealId, int representativeId)
        {
            return ByDealId(dealId).And("RepresentativeId", representativeId);
        }

        public static class Sorted
        {
            public static Ordering ById(bool descending = false)
            {
                return new Ordering("Id", descending);
            }

            public static Ordering ByDealId(bool descending = false)
            {
                return new Ordering("DealId", descending);
            }

            public static Ordering ByRepresentativeId(bool descending = false)
            {
                return new Ordering("RepresentativeId", descending);
            }
        }
    }

    /// <summary>
    /// Conditions on the markets linked to a deal.
    /// </summary>
    public static class DealMarketSpecifications
    {
        public static Specification ByDealId(int dealId)
        {
            return Specification.Where("DealId", dealId);
        }

        public static Specification ByDealIdAndMarketId(int dealId, int marketId)
        {
            return ByDealId(dealId).And("MarketId", marketId);
        }
    }

    /// <summary>
    /// Conditions on the space types linked to a deal.
    /// </summary>
    public static class DealSpaceTypeSpecifications
    {
        public static Specification ByDealId(int dealId)
        {
            return Specification.Where("DealId", dealId);
        }

        public static Specification ByDealIdAndSpaceTypeId(int dealId, int spaceTypeId)
        {
            return ByDealId(dealId).And("SpaceTypeId", spaceTypeId);
        }
    }

    /// <summary>
    /// Conditions on the comments of a deal.
    /// </summary>
    public static class DealCommentSpecifications
    {
        public static Specification ByDealId(int dealId)
        {
            return Specification.Where("DealId", dealId);
        }
    }

    /// <summary>
    /// Conditions and orderings on localized deal stage names; Id is the stage id.
    /// </summary>
    public static class DealStageLocaleSpecifications
    {
        public static Specification ByLocaleId(int localeId)
        {
            return Specification.Where("LocaleId", localeId);
        }

        public static Specification ByIdAndLocaleId(int stageId, int localeId)
        {
            return ById(stageId).And("LocaleId", localeId);
        }

        public static Specification ById(int stageId)
        {
            return Specification.Where("Id", stageId);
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
    /// Conditions and orderings on localized deal type names; Id is the deal type id.
    /// </summary>
    public static class DealTypeLocaleSpecifications
    {
        public static Specification ByLocaleId(int localeId)
        {
            return Specification.Where("LocaleId", localeId);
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
    /// Conditions and orderings on the outcome and reason recorded when a deal went dead.
    /// </summary>
    public static class DealDeadStageInformationSpecifications
    {
        public static Specification ByDealId(int dealId)
        {
            return Specification.Where("DealId", dealId);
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
    /// Conditions and orderings on localized dead deal outcome names; Id is the outcome id.
    /// </summary>
    public static class DealDeadStageOutcomeLocaleSpecifications
    {
        public static Specification ByLocaleId(int localeId)
        {
            return Specification.Where("LocaleId", localeId);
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
    /// Conditions and orderings on localized dead deal reason names; Id is the reason id.
    /// </summary>
    public static class DealDeadStageReasonLocaleSpecifications
    {
        public static Specification ByLocaleId(int localeId)
        {
            return Specification.Where("LocaleId", localeId);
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
