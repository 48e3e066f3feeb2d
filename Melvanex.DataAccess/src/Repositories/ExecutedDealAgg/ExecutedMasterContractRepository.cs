/*
 * Reads a deal's executed master contract with its client and contracts through two queries in one
 * RunAsync callback, which share its connection and transaction. Other operations come from the
 * generic base, built with "ExecutedMasterContracts".
 */
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.ExecutedDealAgg;

namespace Melvanex.DataAccess.Repositories.ExecutedDealAgg
{
    /// <summary>
    /// Master contracts as they stood when a deal was executed, table "executedmastercontracts".
    /// </summary>
    public class ExecutedMasterContractRepository : Repository<ExecutedMasterContract>, IExecutedMasterContractRepository
    {
        public ExecutedMasterContractRepository(string connectionStringName = DefaultConnectionName)
            : base("ExecutedMasterContracts", connectionStringName)
        {
        }

        public Task<ExecutedMasterContract> GetByDealId(int dealId)
        {
            return RunAsync(null, async (c, t) =>
            {
                // When the deal has several executed records, the latest execution date wins, then
                // the higher id. Dapper splits the joined row into contract and client at its
                // default Id split column.
                var executed = (await c.QueryAsync<ExecutedMasterContract, Client, ExecutedMasterContract>(
                    @"SELECT e.*, cl.* FROM executedmastercontracts e
                      LEFT JOIN clients cl ON cl.id = e.clientid
                      WHERE e.dealid = @dealId
                      ORDER BY e.dateexecuted DESC, e.id DESC
                      LIMIT 1",
                    (master, client) =>
                    {
                        master.Client = client;
                        return master;
                    }, new { dealId }, t).ConfigureAwait(false)).FirstOrDefault();
                if (executed != null)
                {
                    // Contracts load only when a record was found, ordered by id.
                    executed.Contracts = (await c.QueryAsync<ExecutedContract>(
                        "SELECT * FROM executedcontracts WHERE executedmastercontractid = @id ORDER BY id", new { executed.Id }, t).ConfigureAwait(false)).ToList();
                }

                return executed;
            });
        }
    }
}
