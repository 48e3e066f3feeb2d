/*
 * Builds landlord lookups by exact name, limited to a broker only when one is given, and orders
 * landlords by name.
 */
namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on landlords.
    /// </summary>
    public static class LandlordSpecifications
    {
        public static Specification ByNameAndBroker(string name, int? brokerId)
        {
            // With a null brokerId, AndIfValue adds nothing, so the name is matched across all
            // brokers.
            return Specification.Where("Name", name).AndIfValue("BrokerId", brokerId);
        }

        public static class Sorted
        {
            public static Ordering ByName(bool descending = false)
            {
                return new Ordering("Name", descending);
            }
        }
    }
}
