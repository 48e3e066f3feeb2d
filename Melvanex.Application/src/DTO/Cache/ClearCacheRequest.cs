/*
 * Carries the secret a cache-clear call must supply; validation rejects a null, empty or blank
 * value.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.Cache
{
    public class ClearCacheRequest
    {
        [Required]
        public string Secret { get; set; }
    }
}
