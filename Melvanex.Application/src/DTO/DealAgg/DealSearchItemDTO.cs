/*
 * Summarises one deal in search results: client and industry, stage and type ids, start date,
 * rentable area, options, representatives, space types, the dates it went dead or was executed,
 * the lead user and the master contract, plus nested dead-stage and last-update details.
 * DealSearchResponse returns a list of these.
 */
using FastMapper;
using System;
using System.Collections.Generic;
using Melvanex.Application.DTO.MasterContractAgg;
using Melvanex.Application.DTO.RepresentativeAgg;
using Melvanex.Application.DTO.UserAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.DealAgg;


namespace Melvanex.Application.DTO.DealAgg
{
    public class DealSearchItemDTO
    {
        public int Id { get; set; }

        public string ClientName { get; set; }

        public string Industry { get; set; }

        public int DealStageId { get; set; }

        public int DealTypeId { get; set; }

        public DealDeadStageInformationDTO DeadStageInformation { get; set; }

        public DateTime StartDate { get; set; }

        public DealLastUpdateDTO LastUpdate { get; set; }

        public IEnumerable<string> Spaces { get; set; }

        /// <summary>
        /// Area is either a single discrete value or a min–max pair, as in CreateDealRequest; all
        /// three are nullable.
        /// </summary>
        public decimal? RentableAreaDiscrete { get; set; }

        public decimal? RentableAreaMin { get; set; }

        public decimal? RentableAreaMax { get; set; }
        
        public IEnumerable<DealOptionDTO> Options { get; set; }

        public IEnumerable<RepresentativeDTO> Representatives { get; set; }

        public IEnumerable<int> SpaceTypeIds { get; set; }

        /// <summary>
        /// Both dates are nullable and hold null while they are unset.
        /// </summary>
        public DateTime? DateDead { get; set; }
        public DateTime? DateExecuted { get; set; }

        /// <summary>
        /// LeadUserId is kept beside the LeadUser object, and either may be null.
        /// </summary>
        public int? LeadUserId { get; set; }
        public UserDTO LeadUser { get; set; }

        public MasterContractDTO MasterContract { get; set; }
    }
}
