/*
 * Builds market specifications and orderings. Markets have no broker condition here, so Any
 * matches every market and ByName matches one exact name.
 */
namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on markets.
    /// </summary>
    public static class MarketSpecifications
    {
        public static Specification Any()
        {
            // A new empty Specification, so no WHERE condition is rendered.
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

            /// <summary>
            /// Sorts on Name as an alternative to the Id ordering.
            /// </summary>
            public static Ordering ByName(bool descending = false)
            {
                return new Ordering("Name", descending);
            }
        }
    }
}
