namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on clients (tenants). A null broker id means any broker.
    /// </summary>
    public static class ClientSpecifications
    {
        public static Specification ById(int clientId, int? brokerId)
        {
            return Specification.Where("Id", clientId).AndIfValue("BrokerId", brokerId);
        }

        public static Specification ByNameAndBroker(string name, int? brokerId)
        {
            return Specification.Where("Name", name).AndIfValue("BrokerId", brokerId);
        }

        /// <summary>
        /// A client other than the one with this id that has the same name under the same broker.
        /// </summary>
        public static Specification AnotherWithNameAndBroker(int id, string name, int? brokerId)
        {
            return ByNameAndBroker(name, brokerId).And("Id", CriterionOperator.NotEqual, id);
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
    /// Conditions on the markets linked to a client.
    /// </summary>
    public static class ClientMarketSpecifications
    {
        /// <summary>
        /// The client's market links except those to the markets to keep.
        /// </summary>
        public static Specification ByClient(int clientId, int[] keepMarketIds)
        {
            return Specification.Where("ClientId", clientId).And("MarketId", CriterionOperator.NotIn, keepMarketIds);
        }
    }

    /// <summary>
    /// Conditions on the space types linked to a client.
    /// </summary>
    public static class ClientSpaceTypeSpecifications
    {
        /// <summary>
        /// The client's space type links except those to the space types to keep.
        /// </summary>
        public static Specification ByClient(int clientId, int[] keepSpaceTypeIds)
        {
            return Specification.Where("ClientId", clientId).And("SpaceTypeId", CriterionOperator.NotIn, keepSpaceTypeIds);
        }
    }
}
