/*
 * Describes an existing deal attachment for output by its id, name, type text and URL.
 */
using System;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealAttachmentDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string URL { get; set; }
    }
}
