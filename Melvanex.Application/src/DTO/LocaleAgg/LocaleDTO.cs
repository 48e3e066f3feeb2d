/*
 * Identifier, language code and display name of a locale.
 */
using Melvanex.Infrastructure;

namespace Melvanex.Application.DTO.LocaleAgg
{
    public class LocaleDTO
    {
        public int Id { get; set; }
        public string LanguageCode { get; set; }
        public string LocaleName { get; set; }
    }
}
