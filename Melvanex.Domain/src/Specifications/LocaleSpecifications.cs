namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions and orderings on locale names as written in another locale.
    /// </summary>
    public static class LocalizedLocaleSpecifications
    {
        /// <summary>
        /// Every locale's name written in the given locale.
        /// </summary>
        public static Specification ByInLocaleId(int inLocaleId)
        {
            return Specification.Where("InLocaleId", inLocaleId);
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
    /// Conditions and orderings on localized industry names; Id is the industry id.
    /// </summary>
    public static class IndustryLocaleSpecifications
    {
        public static Specification ByLocaleId(int localeId)
        {
            return Specification.Where("LocaleId", localeId);
        }

        public static class Sorted
        {
            public static Ordering ByLocaleId(bool descending = false)
            {
                return new Ordering("LocaleId", descending);
            }

            public static Ordering ById(bool descending = false)
            {
                return new Ordering("Id", descending);
            }
        }
    }
}
