/*
 * Assembles one deal with everything shown about it: a batch of ten SQL statements is read in
 * order from one Dapper grid, and the options with their space names then come from the option
 * repository. The first result decides existence: when the id or broker filter finds no deal,
 * nothing else is read and null is returned. Listing a client's deals reuses the single-deal load
 * once per id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.MarketAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Aggregates.RepresentativeAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Deals with their client, lead user, creator, markets, space types, attachments, options,
    /// contacts, dead-stage information and master contract, names in the given locale.
    /// </summary>
    public class FullDealRepository : RepositoryBase, IFullDealRepository
    {
        /// <summary>
        /// The statements must keep the order GetAsync reads them in, because the grid hands out
        /// results by position. Only the first checks the broker; the rest key on the deal id and
        /// are read only after the first found a row. createdby is the user of the lowest-id change
        /// with entity type 1 and change type 1 for the deal, else 0. The dead-stage statement
        /// keeps only the newest record by id.
        /// </summary>
        private const string FullSql =
            @"SELECT d.*, c.name AS clientname, il.display AS industry, COALESCE(u.displayname, u.username) AS leaduserdisplayname,
                     COALESCE((SELECT ch.userid FROM changes ch
                               WHERE ch.entitytype = 1 AND ch.entityid = d.id AND ch.changetype = 1 ORDER BY ch.id LIMIT 1), 0) AS createdby
              FROM deals d
              JOIN clients c ON c.id = d.clientid
              LEFT JOIN industrylocales il ON il.id = c.industryid AND il.localeid = @localeId
              LEFT JOIN users u ON u.id = d.leaduserid
              WHERE d.id = @id AND (@brokerId IS NULL OR d.brokerid = @brokerId);
              SELECT c.* FROM clients c JOIN deals d ON d.clientid = c.id WHERE d.id = @id;
              SELECT u.* FROM users u JOIN deals d ON d.leaduserid = u.id WHERE d.id = @id;
              SELECT t.* FROM dealtypelocales t JOIN deals d ON d.dealtypeid = t.id WHERE d.id = @id AND t.localeid = @localeId;
              SELECT m.* FROM markets m JOIN dealmarkets dm ON dm.marketid = m.id WHERE dm.dealid = @id ORDER BY m.name;
              SELECT st.* FROM spacetypelocales st JOIN dealspacetypes ds ON ds.spacetypeid = st.id
              WHERE ds.dealid = @id AND st.localeid = @localeId ORDER BY st.id;
              SELECT da.*, tl.value AS type FROM dealattachments da
              LEFT JOIN attachmenttypelocales tl ON tl.id = da.attachmenttypeid AND tl.localeid = @localeId
              WHERE da.dealid = @id ORDER BY da.uploaddate;
              SELECT r.* FROM representatives r JOIN dealrepresentatives dr ON dr.representativeid = r.id WHERE dr.dealid = @id ORDER BY r.name;
              " + DealDeadStageInformationRepository.LocalizedSql + @" WHERE i.dealid = @id ORDER BY i.id DESC LIMIT 1;
              SELECT m.* FROM mastercontracts m JOIN deals d ON d.mastercontractid = m.id WHERE d.id = @id";

        private readonly DealOptionRepository _optionRepository;

        public FullDealRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
            _optionRepository = new DealOptionRepository(connectionStringName);
        }

        /// <summary>
        /// The deal, or null when there is none for the broker (null = any broker).
        /// </summary>
        public async Task<FullDeal> GetAsync(int id, int? brokerId, int localeId)
        {
            var deal = await RunAsync(null, async (c, t) =>
            {
                using (var grid = await c.QueryMultipleAsync(FullSql, new { id, brokerId, localeId }, t).ConfigureAwait(false))
                {
                    var full = await grid.ReadFirstOrDefaultAsync<FullDeal>().ConfigureAwait(false);
                    // Returning here leaves the other nine results unread; the using still
                    // disposes the grid.
                    if (full == null)
                    {
                        return null;
                    }

                    // Single-row reads give null when the related row is missing, e.g. a deal
                    // without a lead user or master contract; list reads give empty lists.
                    full.Client = await grid.ReadFirstOrDefaultAsync<Client>().ConfigureAwait(false);
                    full.LeadUser = await grid.ReadFirstOrDefaultAsync<User>().ConfigureAwait(false);
                    full.DealType = await grid.ReadFirstOrDefaultAsync<DealTypeLocale>().ConfigureAwait(false);
                    full.Markets = (await grid.ReadAsync<Market>().ConfigureAwait(false)).ToList();
                    full.SpaceTypes = (await grid.ReadAsync<SpaceTypeLocale>().ConfigureAwait(false)).ToList();
                    full.Attachments = (await grid.ReadAsync<DealAttachment>().ConfigureAwait(false)).ToList();
                    full.Representatives = (await grid.ReadAsync<Representative>().ConfigureAwait(false)).ToList();
                    full.DeadStageInformation = await grid.ReadFirstOrDefaultAsync<DealDeadStageInformation>().ConfigureAwait(false);
                    full.MasterContract = await grid.ReadFirstOrDefaultAsync<MasterContract>().ConfigureAwait(false);
                    return full;
                }
            }).ConfigureAwait(false);

            if (deal != null)
            {
                // Options load after RunAsync has returned, in a separate call outside the batch.
                deal.Options = (await _optionRepository.GetByDealIdAsync(id).ConfigureAwait(false)).ToList();
                // Flattens options, their objects and their spaces into names and keeps repeats:
                // two options each holding spaces A and B give A, B, A, B.
                deal.Spaces = deal.Options.SelectMany(o => o.Objects).SelectMany(o => o.Spaces).Select(s => s.Name).ToList();
            }

            return deal;
        }

        /// <summary>
        /// All the client's deals, newest first.
        /// </summary>
        public async Task<IEnumerable<FullDeal>> GetByClientIdAsync(int clientId, int localeId)
        {
            // Newest first, with id breaking ties on equal creation dates; each id then costs one
            // batch and one option load, run one after another.
            var ids = await QueryAsync<int>("SELECT id FROM deals WHERE clientid = @clientId ORDER BY datecreated DESC, id DESC", new { clientId }).ConfigureAwait(false);
            var deals = new List<FullDeal>();
            foreach (var id in ids)
            {
                // brokerId is null so no broker filter applies; an id that GetAsync no longer
                // finds adds a null entry.
                deals.Add(await GetAsync(id, null, localeId).ConfigureAwait(false));
            }

            return deals;
        }
    }
}
