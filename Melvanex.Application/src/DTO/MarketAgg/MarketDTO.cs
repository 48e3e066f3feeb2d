/*
 * Market output carries id and name; the request validates only the name, which is required and at
 * most 100 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.MarketAgg
{
    public class MarketDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class MarketRequest
    {
        public int Id { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// Fields are appended without a separator, so Name "East" and Id 5 give "Name: EastId: 5".
        /// </summary>
        public override string ToString()
        {
            var message = $"Name: {Name}";
            message += $"Id: {Id}";
            return message;
        }
    }
}
