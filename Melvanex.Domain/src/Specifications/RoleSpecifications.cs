/*
 * Builds specifications for identity roles and for their localized names. Role lookups match all
 * roles, one id or one exact name. Locale lookups match all names in one locale, or one role's
 * name in one locale, where Id holds the role id.
 */
namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on identity roles.
    /// </summary>
    public static class RoleSpecifications
    {
        public static Specification Any()
        {
            // No criteria, so every role matches.
            return Specification.All();
        }

        public static Specification ById(int id)
        {
            return Specification.Where("Id", id);
        }

        public static Specification ByName(string name)
        {
            return Specification.Where("Name", name);
        }

        public static class Sorted
        {
            public static Ordering ByName(bool descending = false)
            {
                return new Ordering("Name", descending);
            }
        }
    }

    /// <summary>
    /// Conditions and orderings on localized role names; Id is the role id.
    /// </summary>
    public static class RoleLocaleSpecifications
    {
        public static Specification ByLocaleId(int localeId)
        {
            return Specification.Where("LocaleId", localeId);
        }

        public static Specification ByRoleIdAndLocaleId(int roleId, int localeId)
        {
            // Id here is the role id, so both conditions together select that role's name in that
            // locale.
            return Specification.Where("Id", roleId).And("LocaleId", localeId);
        }

        public static class Sorted
        {
            public static Ordering ByValue(bool descending = false)
            {
                // Orders localized rows by their Value column rather than by role id.
                return new Ordering("Value", descending);
            }
        }
    }
}
