/*
 * Returns a single boolean Result to the caller.
 */
namespace Melvanex.Application.DTO.AssetAgg
{
    public class AssetRequirentsValidationResponse
    {
        public bool Result { get; set; }
    }
}
