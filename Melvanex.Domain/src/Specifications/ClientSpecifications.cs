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
}
