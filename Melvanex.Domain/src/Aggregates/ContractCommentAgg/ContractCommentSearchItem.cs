using System;

namespace Melvanex.Domain.Aggregates.ContractCommentAgg
{
    /// <summary>
    /// A contract comment as listed: its text and the name of the user who wrote it.
    /// </summary>
    public class ContractCommentSearchItem
    {
        public int Id { get; set; }

        public int MasterContractId { get; set; }

        public int UserId { get; set; }

        public string Username { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Text { get; set; }
    }
}
