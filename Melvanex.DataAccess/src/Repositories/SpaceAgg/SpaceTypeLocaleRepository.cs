/*
 * Gives SpaceTypeLocale rows the shared base repository behaviour under the name
 * "SpaceTypeLocales".
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.DataAccess.Repositories.SpaceAgg
{
    /// <summary>
    /// Localized space type names, table "spacetypelocales".
    /// </summary>
    public class SpaceTypeLocaleRepository : Repository<SpaceTypeLocale>, ISpaceTypeLocaleRepository
    {
        /// <summary>
        /// Uses the base's default connection name unless another is given.
        /// </summary>
        public SpaceTypeLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("SpaceTypeLocales", connectionStringName)
        {
        }
    }
}
