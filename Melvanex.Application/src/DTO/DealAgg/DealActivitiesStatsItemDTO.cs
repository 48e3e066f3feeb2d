/*
 * Holds four integer counts for one date, named after deal stages: inquiries, viewing, negotiating
 * and under offer.
 */
using System;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealActivitiesStatsItemDTO
    {
        public DateTime Date { get; set; }
        public int Inquiries { get; set; }
        public int Viewing { get; set; }
        public int Negotiating { get; set; }
        public int UnderOffer { get; set; }
    }
}
