/*
 * Carries a new comment body for a deal; only Body is marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealCommentRequest
    {
        public int DealId { get; set; }

        [Required]
        public string Body { get; set; }
    }
}
