/*
 * Carries one attachment type as an id paired with its value text.
 */
namespace Melvanex.Application.DTO.AttachmentTypeAgg
{
    public class AttachmentTypeDTO
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
