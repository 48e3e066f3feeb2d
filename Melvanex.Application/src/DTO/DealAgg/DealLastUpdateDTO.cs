/*
 * Records who last updated a deal, when, and what the update contained; DealSearchItemDTO exposes
 * it as LastUpdate.
 */
using System;
using FastMapper;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealLastUpdateDTO
    {
        public string UserName { get; set; }

        public DateTime Timestamp { get; set; }

        public string Content { get; set; }
    }
}
