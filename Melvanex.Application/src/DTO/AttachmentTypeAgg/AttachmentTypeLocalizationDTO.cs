/*
 * Groups attachment types under one locale id, so each locale gets its own list of items.
 */
using System.Collections.Generic;

namespace Melvanex.Application.DTO.AttachmentTypeAgg
{
    public class AttachmentTypeLocalizationDTO
    {
        public int LocaleId { get; set; }
        public IEnumerable<AttachmentTypeDTO> Items { get; set; }
    }
}
