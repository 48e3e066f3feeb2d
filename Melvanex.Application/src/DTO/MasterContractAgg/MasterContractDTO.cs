/*
 * Master contract term data: the output DTO with start, optional end and archive flag, a validated
 * request to change dates and renewal strategy, and attachment metadata. The start date is checked
 * against the sibling EndsAt by a custom attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.CustomValidation;

namespace Melvanex.Application.DTO.MasterContractAgg
{
    public class MasterContractDTO
    {
        public int Id { get; set; }
        public DateTime StartsAt { get; set; }
        public DateTime? EndsAt { get; set; }
        public bool IsArchived { get; set; }
    }

    public class UpdateMasterContractDatesRequest
    {
        public int Id { get; set; }
        /// <summary>
        /// The attribute is given the sibling property name EndsAt and the message shown on
        /// failure; EndsAt itself is nullable and unannotated.
        /// </summary>
        [Required]
        [DateLessThan("EndsAt", "StartDate must be less then EndDate")]
        public DateTime StartsAt { get; set; }
        public DateTime? EndsAt { get; set; }
        /// <summary>
        /// Required has no effect on a non-nullable int; an omitted value binds as 0, which this 0
        /// to 2 range accepts.
        /// </summary>
        [Required]
        [Range(0, 2)]
        public int RenewalStrategyId { get; set; }
    }

    public class MasterContractAttachmentDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string URL { get; set; }
    }
}
