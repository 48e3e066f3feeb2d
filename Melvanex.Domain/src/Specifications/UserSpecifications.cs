/*
 * Builds lookups for users, invitations and invitation history. User criteria match by id, user
 * name, email, broker or a fragment of the display name. Invitation criteria treat a row whose
 * AcceptedAt is null as still active. History rows are read per invitation and ordered by
 * TimeStamp. The broker condition is skipped whenever the broker id is null.
 */
namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on users. A null broker id means any broker.
    /// </summary>
    public static class UserSpecifications
    {
        public static Specification Any()
        {
            return Specification.All();
        }

        public static Specification ById(int id)
        {
            return Specification.Where("Id", id);
        }

        public static Specification ByUserName(string userName)
        {
            return Specification.Where("UserName", userName);
        }

        public static Specification ByEmail(string email)
        {
            return Specification.Where("Email", email);
        }

        public static Specification ByBrokerId(int? brokerId)
        {
            // This starts from All, so a null brokerId gives an empty specification that matches
            // every user, the same as Any.
            return Specification.All().AndIfValue("BrokerId", brokerId);
        }

        /// <summary>
        /// Users whose display name contains the text, ignoring case.
        /// </summary>
        public static Specification ByDisplayName(string name, int? brokerId)
        {
            // The name is wrapped in % wildcards. For "ann" the value is "%ann%", which matches
            // any display name containing that text. A % inside the name also acts as a wildcard.
            return Specification.Where("DisplayName", CriterionOperator.Like, "%" + name + "%")
                .AndIfValue("BrokerId", brokerId);
        }

        public static class Sorted
        {
            public static Ordering ByUserName(bool descending = false)
            {
                return new Ordering("UserName", descending);
            }

            public static Ordering ByEmail(bool descending = false)
            {
                return new Ordering("Email", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on user invitations. An invitation is active until it is accepted.
    /// </summary>
    public static class UserInvitationSpecifications
    {
        public static Specification ActiveByToken(string token)
        {
            // IsNull ignores the value, so null only fills the argument. The token matches only
            // invitations not yet accepted.
            return Specification.Where("Token", token).And("AcceptedAt", CriterionOperator.IsNull, null);
        }

        public static Specification ActiveByUserId(int userId)
        {
            // Builds on ByUserId and adds the same not-accepted condition as ActiveByToken.
            return ByUserId(userId).And("AcceptedAt", CriterionOperator.IsNull, null);
        }

        public static Specification ByUserId(int userId)
        {
            return Specification.Where("UserId", userId);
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
    /// Conditions and orderings on the times an invitation was sent.
    /// </summary>
    public static class UserInvitationHistorySpecifications
    {
        public static Specification ByInvitationsId(int invitationId)
        {
            return Specification.Where("InvitationId", invitationId);
        }

        public static class Sorted
        {
            public static Ordering ByDate(bool descending = false)
            {
                // Sorts on the TimeStamp column, the time each send was recorded.
                return new Ordering("TimeStamp", descending);
            }
        }
    }
}
