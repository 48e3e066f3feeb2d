using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.LandlordAgg;
using Melvanex.Domain.Specifications;

namespace Melvanex.DataAccess.Repositories.LandlordAgg
{
    /// <summary>
    /// Landlords, table "landlords" (Location as jsonb); a null broker id means any broker.
    /// </summary>
    public class LandlordRepository : Repository<Landlord>, ILandlordRepository
    {
        public LandlordRepository(string connectionStringName = DefaultConnectionName)
            : base("Landlords", connectionStringName)
        {
        }

        public Task<IEnumerable<Landlord>> FindAllByBrokerIdAsync(int? brokerId)
        {
            return FindAsync(Specification.All().AndIfValue("BrokerId", brokerId), new Ordering("Name"));
        }
    }
}
