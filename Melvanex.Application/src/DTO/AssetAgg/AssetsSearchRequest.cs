/*
 * Holds filter arrays for assets, cities, markets and states, plus an optional broker id.
 */
namespace Melvanex.Application.DTO.AssetAgg
{
    public class AssetsSearchRequest
    {
        public int[] Assets { get; set; }
        public string[] Cities { get; set; }
        public int[] Markets { get; set; }
        public int[] AssetStates { get; set; }
        public int? BrokerId { get; set; }
    }
}
