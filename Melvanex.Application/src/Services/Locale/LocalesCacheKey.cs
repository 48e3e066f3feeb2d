/*
 * Cache key for locale lists whose prefix holds the user's locale id, e.g. locale 3 gives
 * locales_locale_3.
 */
namespace Melvanex.Application.Services.Locale
{
    public class LocalesCacheKey : Cache.CacheKeyBase
    {
        private readonly int _userLocaleId;

        public LocalesCacheKey(int userLocaleId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _userLocaleId = userLocaleId;
        }

        protected override string Prefix => $"locales_locale_{_userLocaleId}";
    }
}
