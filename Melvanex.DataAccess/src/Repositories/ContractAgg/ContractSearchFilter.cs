/*
 * Builds the shared filter for the master contract search so that the contract list, its stats and
 * the tenant stats all select the same rows. FromWhere is the SQL from FROM to the end of WHERE,
 * and Parameters builds the values it reads. A caller appends FromWhere to its own SELECT and
 * passes in the DynamicParameters from Parameters, whose names must match the @ names in the SQL.
 * Each list filter pairs @x with a @nox flag; only AddList receives the lists, so both must come
 * from it.
 */
using System;
using Dapper;
using Melvanex.DataAccess.Base;

namespace Melvanex.DataAccess.Repositories.ContractAgg
{
    /// <summary>
    /// The master contract search (contract list, its stats, tenant stats) over one row per leased
    /// space: mastercontracts m, contracts c, spaces s, clients cl, assets a. Status 0 is in place
    /// (started, not ended), 1 expired, 2 incoming (starts later), all unarchived; 3 is archived.
    /// A null broker id means any broker; null or empty filters apply no condition.
    /// </summary>
    public static class ContractSearchFilter
    {
        public const string FromWhere =
            @" FROM mastercontracts m
               JOIN contracts c ON c.mastercontractid = m.id
               JOIN spaces s ON s.id = c.spaceid
               JOIN clients cl ON cl.id = m.clientid
               JOIN assets a ON a.id = s.assetid
               WHERE (@brokerId IS NULL OR m.brokerid = @brokerId)
                 AND CASE WHEN @status = 3 THEN m.isarchived
                          WHEN m.isarchived THEN false
                          WHEN @status = 1 THEN m.endsat < @now
                          WHEN @status = 2 THEN m.startsat > @now
                          ELSE m.startsat <= @now AND (m.endsat IS NULL OR m.endsat >= @now) END
                 AND (@noassetIds OR s.assetid = ANY(@assetIds))
                 AND (@priceFrom IS NULL OR c.spacemonthlyrentcostpermeter >= @priceFrom)
                 AND (@priceTo IS NULL OR c.spacemonthlyrentcostpermeter <= @priceTo)
                 AND (@expiresFrom::timestamp IS NULL OR m.endsat >= @expiresFrom)
                 AND (@expiresTo::timestamp IS NULL OR m.endsat <= @expiresTo)
                 AND (@startsFrom::timestamp IS NULL OR m.startsat >= @startsFrom)
                 AND (@startsTo::timestamp IS NULL OR m.startsat <= @startsTo)
                 AND (@name IS NULL OR cl.name ILIKE @name OR cl.shortname ILIKE @name OR m.contractnumber ILIKE @name)
                 AND (@notowers OR s.assetobjectid = ANY(@towers))
                 AND (@noofficeTypes OR c.spacetypeid = ANY(@officeTypes))
                 AND (@noindustries OR cl.industryid = ANY(@industries))
                 AND (@nocities OR a.location->>'City' = ANY(@cities))
                 AND (@nomarkets OR a.marketid = ANY(@markets))";

        public static DynamicParameters Parameters(int[] assetIds, int? brokerId, int status, decimal? priceFrom, decimal? priceTo, DateTime? expiresFrom, DateTime? expiresTo, DateTime? startsFrom, DateTime? startsTo, string name, int[] towers, int[] officeTypes, int[] industries, string[] cities, int[] markets)
        {
            // now is read once per call, so every status test in the query compares against the
            // same instant. An empty name becomes null, like a missing one, which turns the name
            // filter off.
            var parameters = new DynamicParameters(new
            {
                brokerId,
                status,
                now = DateTime.Now,
                priceFrom,
                priceTo,
                expiresFrom,
                expiresTo,
                startsFrom,
                startsTo,
                name = string.IsNullOrEmpty(name) ? null : SpecificationSql.ContainsPattern(name)
            });
            return parameters.AddList("assetIds", assetIds).AddList("towers", towers).AddList("officeTypes", officeTypes)
                .AddList("industries", industries).AddList("cities", cities).AddList("markets", markets);
        }
    }
}
