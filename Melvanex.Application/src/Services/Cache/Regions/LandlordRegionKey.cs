/*
 * Names one landlord's region, e.g. landlord 8 gives "landlord_8"; the id is fixed at
 * construction.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class LandlordRegionKey : IRegionKey
    {
        private readonly int _landlordId;

        public string RegionKey
        {
            get { return $"landlord_{_landlordId}"; }
        }

        public LandlordRegionKey(int landlordId)
        {
            _landlordId = landlordId;
        }
    }
}
