/*
 * Holds an action label and its description text, with no user or time attached.
 */
using System;
using FastMapper;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealHistoryItemDTO
    {   
        public string Action { get; set; }

        public string Description { get; set; }
    }
}
