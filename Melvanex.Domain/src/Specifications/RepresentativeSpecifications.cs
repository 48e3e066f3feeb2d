/*
 * Builds lookups for a client's representatives by a set of ids, by client, by client with id or
 * name, or for the client's main representative. Each lookup starts from a new Specification and
 * chains AND criteria. The broker condition is added only when a broker id is given.
 */
namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on a client's representatives (contacts). A null broker id means
    /// any broker.
    /// </summary>
    public static class RepresentativeSpecifications
    {
        public static Specification ById(int[] ids)
        {
            // In takes the whole array as its value. With ids {3, 7}, this matches rows whose Id
            // is 3 or 7.
            return Specification.Where("Id", CriterionOperator.In, ids);
        }

        public static Specification ByClientId(int clientId)
        {
            return Specification.Where("ClientId", clientId);
        }

        public static Specification ByClientIdAndId(int clientId, int id, int? brokerId)
        {
            // For example, (5, 12, null) gives ClientId = 5 AND Id = 12, with no broker condition.
            return ByClientId(clientId).And("Id", id).AndIfValue("BrokerId", brokerId);
        }

        public static Specification ByClientIdAndName(int clientId, string name)
        {
            return ByClientId(clientId).And("Name", name);
        }

        /// <summary>
        /// The client's main representative.
        /// </summary>
        public static Specification MainByClientId(int clientId, int? brokerId)
        {
            // IsMain is matched by equality with true, and BrokerId only when given.
            return ByClientId(clientId).And("IsMain", true).AndIfValue("BrokerId", brokerId);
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
}
