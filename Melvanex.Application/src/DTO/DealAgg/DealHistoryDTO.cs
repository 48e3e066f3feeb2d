/*
 * Holds one history entry for a deal: who acted, when, the action and its content text.
 */
using System;
using FastMapper;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealHistoryDTO
    {
        public string UserName { get; set; }

        public DateTime Timestamp { get; set; }

        public string Action { get; set; }

        public string Content { get; set; }
    }
}
