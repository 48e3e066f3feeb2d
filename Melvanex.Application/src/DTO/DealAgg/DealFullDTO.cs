using System.Collections.Generic;
using Melvanex.Application.DTO.ExecutedDealAgg;
using Melvanex.Application.DTO.MarketAgg;
using Melvanex.Application.DTO.RepresentativeAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.DTO.UserAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    /// <summary>
    /// Returned in deal details ui
    /// </summary>
    public class DealFullDTO : DealDTO
    {
        /// <summary>
        /// If dead information
        /// </summary>
        public DealDeadStageInformationDTO DeadStageInformation { get; set; }

        //markets
        public IEnumerable<MarketDTO> Markets { get; set; }
        /// <summary>
        /// Deal details carry the list of chosen space types here.
        /// </summary>
        public IEnumerable<SpaceTypeDTO> SpaceTypes { get; set; }//deal details have - list of space types

        /// <summary>
        /// Deal details carry floor numbers here as options.
        /// </summary>
        public IEnumerable<DealOptionDTO> Options { get; set; }//deal details have - floor numbers
        public IEnumerable<DealAttachmentDTO> Attachments { get; set; }
        
        /// <summary>
        /// Holds every representative of the client, not only those linked to the deal.
        /// </summary>
        public IEnumerable<RepresentativeDTO> Representatives { get; set; }//full list of representatives for client

        //navigational
        public DealClientInfoDTO Client { get; set; }
        public DealTypeDTO DealType { get; set; }
        public UserDTO LeadUser { get; set; }
        /// <summary>
        /// Describes the most recent change to the deal.
        /// </summary>
        public DealLastUpdateDTO LastUpdate { get; set; }
        public ExecutedMasterContractDTO ExecutedMasterContract { get; set; }
        /// <summary>
        /// Id of the user who created the deal.
        /// </summary>
        public int CreatedBy { get; set; }
    }
}
