using System;
using System.Collections.Generic;

namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary>
    /// Contract search result item
    /// </summary>
    public class ContractSearchResultItemDTO
    {
        /// <summary>
        /// Contract id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Tenant name
        /// </summary>
        public string TenantName { get; set; }
        /// <summary>
        /// Lease start date
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Lease end date
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Lease state
        /// </summary> 
        public ContractStateDTO State { get; set; }
        /// <summary>
        /// Total area
        /// </summary>
        public decimal TotalArea { get; set; }
        /// <summary>
        /// Revenue
        /// </summary>
        public decimal TotalRentCost { get; set; }
        /// <summary>
        /// Pure cost
        /// </summary>
        public decimal NetRentCost { get; set; }
        /// <summary>
        /// Average meter cost
        /// </summary> 
        public decimal AverageMeterCost { get; set; }
        /// <summary>
        /// Contract number
        /// </summary>
        public string ContractNumber { get; set; }
        /// <summary>
        /// Industry id
        /// </summary>
        public int IndustryId { get; set; }
        /// <summary>
        /// Asset id
        /// </summary>
        public int AssetId { get; set; }
        /// <summary>
        /// Spaces
        /// </summary>
        public IEnumerable<ContractSpaceDTO> Spaces { get; set; }

        #region Status

        /// <summary>
        /// Returns computed status of the contract based on start and end lease dates
        /// 1. AfterEnd, 2. BeforeStart, 0. InRange
        /// </summary>
        public int Status
        {
            // Compares with local DateTime.Now on every read, so the value can change between
            // calls.
            get
            {
                // An open-ended lease with no EndDate never counts as ended. Example: EndDate
                // yesterday gives 1.
                if (EndDate != null && EndDate < DateTime.Now)
                    return (int)ContractStateDTO.Expired;
                // Only checked when not ended. Example: StartDate next week gives 2.
                if (StartDate > DateTime.Now)
                    return (int)ContractStateDTO.InComing;
                // Started and not ended, including a lease that starts or ends exactly now.
                return (int)ContractStateDTO.InPlace;
            }
        }

        #endregion
    }
}
