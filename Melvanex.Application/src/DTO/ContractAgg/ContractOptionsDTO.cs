/*
 * Describes one contract option row: the space it concerns, optional end and till dates, a
 * free-text value and the option type.
 */
using System;
namespace Melvanex.Application.DTO.ContractAgg
{
    /// <summary> nowned contract options.</summary>
    public class ContractOptionsDTO
    {
        /// <summary>space.</summary> 

        public string Space { get; set; }
        /// <summary>EndDate.</summary> 

        public DateTime? EndDate { get; set; }
        /// <summary>Till.</summary> 

        public DateTime? Till { get; set; }
        /// <summary>value.</summary>
        public string Value { get; set; }
        public ContractOptionsTypeDTO Type { get; set; }
    }
}
