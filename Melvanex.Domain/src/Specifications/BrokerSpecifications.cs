/*
 * Builds new query specifications and orderings for brokers. Any adds no criteria, so every broker
 * matches. ByName adds one equality on Name.
 */
namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on brokers.
    /// </summary>
    public static class BrokerSpecifications
    {
        public static Specification Any()
        {
            // An empty criteria list renders no condition.
            return Specification.All();
        }

        public static Specification ByName(string name)
        {
            return Specification.Where("Name", name);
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
