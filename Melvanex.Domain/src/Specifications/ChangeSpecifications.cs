/*
 * Builds the change-journal lookup that must match one user, entity, entity type and change type
 * at once, plus an ordering on Id.
 */
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on the change journal.
    /// </summary>
    public static class ChangeSpecifications
    {
        public static Specification ByUserIdAndEntityIdAndEntityTypeAndChangeType(int userId, int entityId,
            EntityType entityType, ChangeType changeType)
        {
            // The enums are cast to int so each criterion carries the stored number. And adds to
            // the same Specification and returns it, so the four criteria are joined by AND.
            return Specification.Where("UserId", userId).And("EntityId", entityId)
                .And("EntityType", (int)entityType).And("ChangeType", (int)changeType);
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
