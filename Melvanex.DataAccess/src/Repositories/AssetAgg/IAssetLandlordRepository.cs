using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.AssetAgg;

namespace Melvanex.DataAccess.Repositories.AssetAgg
{
    /// <summary>
    /// Links between assets and landlords.
    /// </summary>
    public interface IAssetLandlordRepository : IRepository<AssetLandlord>
    {
    }
}
