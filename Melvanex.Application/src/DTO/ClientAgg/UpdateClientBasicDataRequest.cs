/*
 * Holds the editable basic fields of an existing client and is the base class of the full client
 * update request.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.ClientAgg
{
    public class UpdateClientBasicDataRequest
    {
        public int Id { get; set; }
        [Required]
        [StringLength(255)]
        //basic data
        public string Name { get; set; }
        /// <summary>
        /// Range applies only when a value is present, so a null IndustryId or BrokerId passes,
        /// while 0 fails.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int? IndustryId { get; set; }
        [StringLength(100)]
        public string ShortName { get; set; }
        [Range(1, int.MaxValue)]
        public int? BrokerId { get; set; }
        /// <summary>
        /// Lists id, name, short name and industry. BrokerId is not included.
        /// </summary>
        public override string ToString()
        {
            return $"Id: {Id}" +
                   $"Name: {Name}" +
                   $"ShortName: {ShortName}" +
                   $"IndustryId: {IndustryId}";
        }
    }
}
