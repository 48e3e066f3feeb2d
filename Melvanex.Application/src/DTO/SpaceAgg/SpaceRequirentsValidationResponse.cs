/*
 * Yes-or-no outcome of checking space requirements.
 */
namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceRequirentsValidationResponse
    {
        public bool Result { get; set; }
    }
}
