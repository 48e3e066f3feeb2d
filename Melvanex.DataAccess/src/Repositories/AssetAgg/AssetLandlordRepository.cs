/*
 * Repository for AssetLandlord rows in table "AssetLandlords", which is quoted as
 * "assetlandlords". It adds nothing to the generic CRUD of Repository.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.AssetAgg;

namespace Melvanex.DataAccess.Repositories.AssetAgg
{
    /// <summary>
    /// Links between assets and landlords, table "assetlandlords".
    /// </summary>
    public class AssetLandlordRepository : Repository<AssetLandlord>, IAssetLandlordRepository
    {
        public AssetLandlordRepository(string connectionStringName = DefaultConnectionName)
            : base("AssetLandlords", connectionStringName)
        {
        }
    }
}
