using System;

namespace Melvanex.Domain.Aggregates.ContractCommentAgg
{
    /// <summary>
    /// A comment a user wrote on a master contract.
    /// </summary>
    public class ContractComment
    {
        public int Id { get; set; }

        public int BrokerId { get; set; }

        public int MasterContractId { get; set; }

        public int UserId { get; set; }

        public string Body { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
