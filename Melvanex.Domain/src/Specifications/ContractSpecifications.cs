namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on contracts (one space of a master contract).
    /// </summary>
    public static class ContractSpecifications
    {
        public static Specification ById(int id, int? brokerId)
        {
            return Specification.Where("Id", id).AndIfValue("BrokerId", brokerId);
        }

        public static Specification ByMasterContractAndSpaceId(int masterContractId, int spaceId, int? brokerId)
        {
            return Specification.Where("MasterContractId", masterContractId).And("SpaceId", spaceId)
                .AndIfValue("BrokerId", brokerId);
        }

        public static Specification BySpaceId(int spaceId)
        {
            return Specification.Where("SpaceId", spaceId);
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
    /// Conditions and orderings on master contracts.
    /// </summary>
    public static class MasterContractSpecifications
    {
        public static Specification ById(int id)
        {
            return Specification.Where("Id", id);
        }

        public static Specification ById(int id, int? brokerId)
        {
            return ById(id).AndIfValue("BrokerId", brokerId);
        }

        public static class Sorted
        {
            public static Ordering ByNumber(bool descending = false)
            {
                return new Ordering("ContractNumber", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on the files attached to a master contract.
    /// </summary>
    public static class MasterContractAttachmentSpecifications
    {
        public static Specification ByMasterContractId(int masterContractId)
        {
            return Specification.Where("MasterContractId", masterContractId);
        }

        public static Specification ByIdAndMasterContractId(int attachmentId, int masterContractId)
        {
            return ByMasterContractId(masterContractId).And("Id", attachmentId);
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
    /// Conditions and orderings on localized renewal strategy names; Id is the strategy id.
    /// </summary>
    public static class RenewalStrategyLocaleSpecifications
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
    /// Conditions and orderings on localized attachment type names; Id is the attachment type id.
    /// </summary>
    public static class AttachmentTypeSpecifications
    {
        public static Specification ByLocaleId(int localeId)
        {
            return Specification.Where("LocaleId", localeId);
        }

        /// <summary>
        /// The attachment type's name in a locale.
        /// </summary>
        public static Specification ByAttachmentTypeIdAndLocaleId(int attachmentTypeId, int localeId)
        {
            return ByLocaleId(localeId).And("Id", attachmentTypeId);
        }

        public static class Sorted
        {
            public static Ordering ByLocaleId(bool descending = false)
            {
                return new Ordering("LocaleId", descending);
            }
        }
    }
}
