/*
 * Input for posting a comment on a master contract; only the text is validated.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.ContractCommentAgg
{
    public class ContractCommentRequest
    {
        public int MasterContractId { get; set; }
        /// <summary>
        /// Required rejects a null, empty or whitespace-only Body; MasterContractId has no check
        /// here.
        /// </summary>
        [Required]
        public string Body { get; set; }
    }
}
