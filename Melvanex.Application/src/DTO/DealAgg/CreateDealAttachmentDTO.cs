/*
 * Carries one attachment supplied when a deal is created: a name, a type id, a unique id and the
 * document file itself.
 */
using Melvanex.Application.DTO.DocumentAgg;

namespace Melvanex.Application.DTO.DealAgg
{
    public class CreateDealAttachmentDTO
    {
        public string Name { get; set; }
        public int TypeId { get; set; }
        public string UniqueId { get; set; }
        public DocumentFileDTO DocumentFile { get; set; }
    }
}
