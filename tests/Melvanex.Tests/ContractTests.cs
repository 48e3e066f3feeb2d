/*
 * Integration tests for master contracts made from deals: dates and status, archiving, per-broker
 * visibility, attachments in contract storage, comments, and the contract, deal and rollover
 * statistics. The nested Lease builds each fixture through the services, from market to master
 * contract, and records the ids later calls need. One manager user is created lazily and reused by
 * every test and by Lease, while Shared gives one lease to the tests that only read. Tests that
 * change dates or archive make a fresh Lease, so their changes stay out of the shared data.
 * Expected sums come from Lease.Request: 120.5 m² at 25 and 100 m² at 30.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json.Linq;
using Xunit;
using static Melvanex.Tests.Support;

namespace Melvanex.Tests
{
    /// <summary>
    /// Contracts made from deals, master contracts, their comments and attachments, rollover,
    /// the statistics and the marketplace, through the example.
    /// </summary>
    public class ContractTests
    {
        /// <summary>
        /// The password of every user these tests create, including the users of another broker.
        /// </summary>
        private const string Password = "Secret#123";

        /// <summary>
        /// Lazy makes the user once, on first use, so every test and every Lease.Make call act as
        /// the same broker-1 user (third and fourth arguments as role and broker).
        /// </summary>
        private static readonly Lazy<string> Manager = new Lazy<string>(() =>
        {
            var email = NewEmail();
            CreateConfirmedUser(email, Password, 3, 1);
            return email;
        });

        /// <summary>
        /// A lease running from 2026 to 2030 that the read-only tests share.
        /// </summary>
        private static readonly Lazy<Lease> Shared = new Lazy<Lease>(() => Lease.Make(DateTime.Today.AddYears(-1), DateTime.Today.AddYears(2)));

        [Fact]
        public void ContractIsMadeFromADealAndReadBack()
        {
            var lease = Shared.Value;
            var master = Result(Run(Manager.Value, Password, "IMasterContractService", "GetAsync", lease.MasterId.ToString()));
            // StartsAt is the start passed to Lease.Make, carried through Request.
            Assert.Equal(lease.Start, (DateTime)master["StartsAt"]);
            Assert.False((bool)master["IsArchived"]);

            var full = Result(Run(Manager.Value, Password, "IContractService", "GetFullAsync", lease.MasterId.ToString()));
            Assert.Equal(lease.ClientId, (int)full["ClientId"]);
            Assert.Equal("InPlace", (string)full["Status"]);
            // 220.5 = 120.5 for the first space + 100 for the second, as Request sets them by
            // position.
            Assert.Equal(220.5m, (decimal)full["TotalArea"]);
            // Spaces come back in the order Request sent them.
            Assert.Equal(new[] { lease.SpaceIds[0], lease.SpaceIds[1] }, full["Spaces"].Select(s => (int)s["Id"]));

            var marketplace = Result(Run(Manager.Value, Password, "IMarketplaceClientService", "GetMarketplaceClientById", lease.ClientId.ToString()));
            // Single holds because the shared tenant has one executed deal: the one its master
            // contract was made from.
            var deal = marketplace["ExecutedDeals"].Single();
            Assert.Equal(lease.DealId, (int)deal["Id"]);
            Assert.Equal(lease.MasterId, (int)deal["MasterContract"]["Id"]);

            // The first space already belongs to this contract, so a new one on it is refused even
            // from the same deal.
            var again = Run(Manager.Value, Password, "IContractService", "CreateAsync", lease.Request(lease.DealId, lease.SpaceIds[0]));
            Assert.Contains("BadRequestException: Space " + lease.SpaceIds[0] + " is not available", again.Output);
            // No deal is given here, so the duplicate-space check applies to a contract with or
            // without a deal.
            Assert.Contains("BadRequestException: There are duplicate spaces", Run(Manager.Value, Password, "IContractService", "CreateAsync", lease.Request(null, lease.SpaceIds[0], lease.SpaceIds[0])).Output);
        }

        [Fact]
        public void SpaceContractRentIsUpdatedAndTheContractReadWithItsLease()
        {
            // A null End gives an open-ended contract that began two months ago.
            var lease = Lease.Make(DateTime.Today.AddMonths(-2), null);
            // A space contract is addressed by master contract id plus space id; this sets the
            // second space's rent to 40.
            var updated = Result(Run(Manager.Value, Password, "IContractService", "UpdateSpaceContractAsync", Json(new { MasterContractId = lease.MasterId, SpaceId = lease.SpaceIds[1], InPlaceRent = 40 })));
            // Read, change to 45, read again in one chain, so the second read must see an update
            // made a moment before.
            var reads = Results(Run(Manager.Value, Password, "IContractService", "GetAsync", ((int)updated["Id"]).ToString(),
                "+", "IContractService", "UpdateSpaceContractAsync", Json(new { MasterContractId = lease.MasterId, SpaceId = lease.SpaceIds[1], InPlaceRent = 45 }), "+", "IContractService", "GetAsync", ((int)updated["Id"]).ToString()));
            var contract = reads[0];

            Assert.Equal(40m, (decimal)contract["SpaceMonthlyRentCostPerMeter"]);
            Assert.Equal(45m, (decimal)reads[2]["SpaceMonthlyRentCostPerMeter"]);
            Assert.Equal(lease.ClientId, (int)contract["ClientId"]);
            Assert.Equal(lease.Start, (DateTime)contract["StartsAt"]);
            // NetRentCost = 120.5 × 25 + 100 × 45 = 3012.5 + 4500 = 7512.5: only the second
            // space's rent changed, and its area is still 100.
            Assert.Equal(120.5m * 25 + 100m * 45, (decimal)Result(Run(Manager.Value, Password, "IContractService", "GetFullAsync", lease.MasterId.ToString()))["NetRentCost"]);
            // A space with no contract under this master gives the "Contract not found" message.
            Assert.Contains("NotFoundException: Contract not found", Run(Manager.Value, Password, "IContractService", "UpdateSpaceContractAsync", Json(new { MasterContractId = lease.MasterId, SpaceId = int.MaxValue, InPlaceRent = 40 })).Output);
            Assert.Contains("NotFoundException", Run(Manager.Value, Password, "IContractService", "GetAsync", int.MaxValue.ToString()).Output);
        }

        [Fact]
        public void ContractStatusFollowsItsDates()
        {
            var lease = Lease.Make(DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1));
            // Each tuple gives new dates, the expected status name and the numeric Status filter
            // for the search: 2 finds InComing, 1 Expired, 0 InPlace. The last tuple brings back
            // the lease's own dates.
            foreach (var (start, end, status, search) in new[]
            {
                (DateTime.Today.AddYears(1), DateTime.Today.AddYears(3), "InComing", 2),
                (DateTime.Today.AddYears(-3), DateTime.Today.AddYears(-1), "Expired", 1),
                (DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1), "InPlace", 0)
            })
            {
                // Set the dates, read the contract, then search by status restricted to this
                // lease's own asset.
                var runs = Results(Run(Manager.Value, Password, "IMasterContractService", "UpdateDatesAsync", Json(new { Id = lease.MasterId, StartsAt = start, EndsAt = end }),
                    "+", "IContractService", "GetFullAsync", lease.MasterId.ToString(),
                    "+", "IContractService", "FindByCriteriaAsync", Json(new { Status = search, AssetIds = new[] { lease.AssetId }, PageSize = 10 })));
                Assert.Equal(end, (DateTime)runs[0]["EndsAt"]);
                Assert.Equal(status, (string)runs[1]["Status"]);
                // Single holds because the fresh asset carries only this master contract.
                Assert.Equal(lease.MasterId, (int)runs[2]["Items"].Single()["Id"]);
                Assert.Equal(status, (string)runs[2]["Items"].Single()["State"]);
            }

            // Unknown id with only a start date still fails on the missing contract.
            Assert.Contains("NotFoundException", Run(Manager.Value, Password, "IMasterContractService", "UpdateDatesAsync", Json(new { Id = int.MaxValue, StartsAt = DateTime.Today })).Output);
        }

        [Fact]
        public void ArchivedContractsLeaveTheInPlaceListsAndComeBack()
        {
            var lease = Lease.Make(DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1));
            // Status 0 is the in-place filter, used both right after archiving and after
            // restoring.
            var inPlace = Json(new { Status = 0, AssetIds = new[] { lease.AssetId }, PageSize = 10 });
            // Archive, then check status filter 3, the in-place list, the global stats and the
            // first space, all in one chain.
            var archived = Results(Run(Manager.Value, Password, "IMasterContractService", "Archive", lease.MasterId.ToString(),
                "+", "IContractService", "FindByCriteriaAsync", Json(new { Status = 3, AssetIds = new[] { lease.AssetId }, PageSize = 10 }),
                "+", "IContractService", "FindByCriteriaAsync", inPlace,
                "+", "IMasterContractService", "GetGlobalStatsAsync", Json(new { AssetIds = new[] { lease.AssetId } }),
                "+", "ISpaceService", "GetFullByIdAsync", lease.SpaceIds[0].ToString(), lease.AssetId.ToString()));

            Assert.True((bool)archived[0]["IsArchived"]);
            Assert.Equal(lease.MasterId, (int)archived[1]["Items"].Single()["Id"]);
            Assert.Empty(archived[2]["Items"]);
            // With the only contract archived, no area of the asset counts as in place.
            Assert.Equal(0m, (decimal)archived[3]["InPlacePercent"]);
            // Archiving releases the space, so it shows as available again.
            Assert.True((bool)archived[4]["IsAvailable"]);
            // A second archive is refused, with the exact message checked.
            Assert.Contains("BadRequestException: Contract already archived.", Run(Manager.Value, Password, "IMasterContractService", "Archive", lease.MasterId.ToString()).Output);

            var restored = Results(Run(Manager.Value, Password, "IMasterContractService", "UnArchive", lease.MasterId.ToString(), "+", "IContractService", "FindByCriteriaAsync", inPlace));
            Assert.False((bool)restored[0]["IsArchived"]);
            // Unarchiving returns the contract to the in-place search.
            Assert.Equal(lease.MasterId, (int)restored[1]["Items"].Single()["Id"]);
            Assert.Contains("BadRequestException: Contract already restored.", Run(Manager.Value, Password, "IMasterContractService", "UnArchive", lease.MasterId.ToString()).Output);

            // Moving the dates fully into the past makes the contract expired, and expired
            // contracts cannot be archived.
            Run(Manager.Value, Password, "IMasterContractService", "UpdateDatesAsync", Json(new { Id = lease.MasterId, StartsAt = DateTime.Today.AddYears(-3), EndsAt = DateTime.Today.AddYears(-1) }));
            Assert.Contains("BadRequestException: Contract is expired and can't be archived.", Run(Manager.Value, Password, "IMasterContractService", "Archive", lease.MasterId.ToString()).Output);
        }

        [Fact]
        public void AnotherBrokersUserCannotSeeTheContract()
        {
            var lease = Shared.Value;
            var broker = (int)Result(Run(Admin, AdminPassword, "IBrokerService", "CreateAsync", Json(new { Name = "Broker " + Guid.NewGuid().ToString("N"), Currency = "EUR" })))["Id"];
            var other = NewEmail();
            // This user has the same role as the manager but belongs to the new broker.
            CreateConfirmedUser(other, Password, 3, broker);
            var id = lease.MasterId.ToString();

            // A direct read reports NotFoundException, while the calls below report
            // AppSecurityException.
            Assert.Contains("NotFoundException", Run(other, Password, "IMasterContractService", "GetAsync", id).Output);
            Assert.Contains("AppSecurityException", Run(other, Password, "IContractService", "GetFullAsync", id).Output);
            Assert.Contains("AppSecurityException", Run(other, Password, "IMasterContractService", "GetAttachments", id).Output);
            Assert.Contains("AppSecurityException", Run(other, Password, "IContractCommentService", "CreateAsync", Json(new { MasterContractId = lease.MasterId, Body = "no" })).Output);
            // Searches and statistics do not fail for the foreign user; they return empty lists
            // and zero counts. Rollover takes asset ids and two empty JSON arrays.
            var search = Results(Run(other, Password, "IContractService", "FindByCriteriaAsync", Json(new { Status = 0, AssetIds = new[] { lease.AssetId }, PageSize = 10 }),
                "+", "IContractService", "GetStatsByCriteriaAsync", Json(new { Status = 0, AssetIds = new[] { lease.AssetId } }),
                "+", "IRolloverService", "CalculateAsync", Json(new[] { lease.AssetId }), "[]", "[]"));
            Assert.Empty(search[0]["Items"]);
            Assert.Equal(0, (int)search[1]["TotalItemsCount"]);
            Assert.Empty(search[2]);
        }

        [Fact]
        public void AttachmentsAreStoredInTheContractContainerReadAndDeleted()
        {
            var lease = Shared.Value;
            var id = lease.MasterId.ToString();
            // The second argument 1 gives an attachment listed with Type "Contract"; FileData is
            // the base64 of the UTF-8 text.
            var uploaded = Result(Run(Manager.Value, Password, "IMasterContractService", "UploadDocument", id, "1", Json(new { OriginalFileName = "lease.txt", ContentType = "text/plain", FileData = Convert.ToBase64String(Encoding.UTF8.GetBytes("signed lease")) })));
            var attachmentId = ((int)uploaded["Id"]).ToString();
            var read = Results(Run(Manager.Value, Password, "IMasterContractService", "GetAttachments", id, "+", "IMasterContractService", "GetDocument", id, attachmentId));
            // The blob is addressed at the development storage endpoint in the
            // contract-attachments container under the UniqueFileName from GetDocument, so its
            // deletion can be checked directly.
            var blob = new CloudBlockBlob(new Uri("http://127.0.0.1:10000/devstoreaccount1/contract-attachments/" + (string)read[1]["UniqueFileName"]), CloudStorageAccount.DevelopmentStorageAccount.Credentials);

            Assert.Contains(read[0], a => (int)a["Id"] == (int)uploaded["Id"] && (string)a["Name"] == "lease.txt" && (string)a["Type"] == "Contract");
            // GetDocument returns the content as base64, decoded here back to the uploaded text.
            Assert.Equal("signed lease", Encoding.UTF8.GetString(Convert.FromBase64String((string)read[1]["Data"])));
            Assert.Equal("lease.txt", (string)read[1]["OriginalFileName"]);
            Assert.True(blob.Exists());

            // Read, delete, read, so the first full read still lists the attachment and the last
            // one does not.
            var full = Results(Run(Manager.Value, Password, "IContractService", "GetFullAsync", id, "+", "IMasterContractService", "DeleteDocument", id, attachmentId, "+", "IContractService", "GetFullAsync", id));
            Assert.Contains(full[0]["Attachments"], a => (int)a["Id"] == (int)uploaded["Id"]);
            Assert.DoesNotContain(full[2]["Attachments"], a => (int)a["Id"] == (int)uploaded["Id"]);
            Assert.False(blob.Exists());
            Assert.DoesNotContain(Result(Run(Manager.Value, Password, "IMasterContractService", "GetAttachments", id)), a => (int)a["Id"] == (int)uploaded["Id"]);
            // A deleted attachment and an unknown contract give different NotFound messages.
            Assert.Contains("NotFoundException: Unable to find master contract attachment", Run(Manager.Value, Password, "IMasterContractService", "GetDocument", id, attachmentId).Output);
            Assert.Contains("NotFoundException: Unable to find master contract Id", Run(Manager.Value, Password, "IMasterContractService", "UploadDocument", int.MaxValue.ToString(), "1", Json(new { OriginalFileName = "x.txt", FileData = "eA==" })).Output);
        }

        [Fact]
        public void CommentsAreEncodedAndListedNewestFirst()
        {
            var lease = Shared.Value;
            var created = Result(Run(Manager.Value, Password, "IContractCommentService", "CreateAsync", Json(new { MasterContractId = lease.MasterId, Body = "Signed <b>today</b>" })));
            // The body is stored HTML-encoded: "<" becomes "&lt;" and ">" becomes "&gt;".
            Assert.Equal("Signed &lt;b&gt;today&lt;/b&gt;", (string)created["Text"]);
            Assert.Equal(lease.MasterId, (int)created["MasterContractId"]);

            Run(Manager.Value, Password, "IContractCommentService", "CreateAsync", Json(new { MasterContractId = lease.MasterId, Body = "Keys handed over" }));
            // With 0 and 2 as arguments, the two comments come back newest first.
            var comments = Result(Run(Manager.Value, Password, "IContractCommentService", "FindByContractIdAsync", lease.MasterId.ToString(), "0", "2"));
            Assert.Equal(new[] { "Keys handed over", "Signed &lt;b&gt;today&lt;/b&gt;" }, comments.Select(c => (string)c["Text"]));
            Assert.Contains("NotFoundException", Run(Manager.Value, Password, "IContractCommentService", "FindByContractIdAsync", int.MaxValue.ToString(), "0", "2").Output);
        }

        [Fact]
        public void ContractStatisticsSumTheLeasedSpaces()
        {
            var lease = Shared.Value;
            // In-place filter limited to the shared lease's asset.
            var assets = Json(new { Status = 0, AssetIds = new[] { lease.AssetId } });
            var stats = Results(Run(Manager.Value, Password, "IContractService", "GetStatsByCriteriaAsync", assets,
                "+", "IContractService", "GetStatsByIndustry", assets,
                "+", "IStatisticsService", "GetActiveTenantsStats", assets,
                "+", "IMasterContractService", "GetGlobalStatsAsync", Json(new { AssetIds = new[] { lease.AssetId } }),
                "+", "IRolloverService", "CalculateAsync", Json(new[] { lease.AssetId }), "[]", "[]"));

            // 220.5 = 120.5 + 100, the let areas, not the 241 m² of both units.
            Assert.Equal(220.5m, (decimal)stats[0]["TotalAreaActiveContract"]);
            Assert.Equal(1, (int)stats[0]["TotalItemsCount"]);
            var industry = stats[1]["Items"].Single();
            // Industry 2 is the tenant's IndustryId set in Lease.Make.
            Assert.Equal(2, (int)industry["IndustryId"]);
            // 120.5 × 25 + 100 × 30 = 3012.5 + 3000 = 6012.5.
            Assert.Equal(120.5m * 25 + 100m * 30, (decimal)industry["RentableCost"]);
            Assert.Equal(1, (int)stats[2]["Leases"]);
            Assert.Equal(220.5m, (decimal)stats[2]["RentableArea"]);
            Assert.Equal(1, (int)stats[3]["AssetsCount"]);
            // Let area over the asset's total area: 220.5 × 100 / 241 ≈ 91.4938, compared at four
            // places.
            Assert.Equal(Math.Round(220.5m * 100 / 241m, 4), Math.Round((decimal)stats[3]["InPlacePercent"], 4));
            // All let area ends in one year, so rollover gives a single bucket labelled with the
            // end year.
            var year = stats[4].Single();
            Assert.Equal(lease.End.Value.Year.ToString(), (string)year["Label"]);
            Assert.Equal(220.5m, (decimal)year["TotalArea"]);
            Assert.Equal(new[] { "101", "102" }, year["Items"].Select(i => (string)i["UnitNumber"]));
        }

        [Fact]
        public void DealStatisticsCountTheAssetsDealsByStage()
        {
            // Make already adds one deal that became the contract; the two below bring the asset
            // to three deals.
            var lease = Lease.Make(DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1));
            var inquiry = lease.Deal();
            var dead = lease.Deal();
            // Code 0 shows the call succeeded, since no result is read from it.
            Assert.Equal(0, Run(Manager.Value, Password, "IDealService", "MakeDeadDeal", dead.ToString(), Json(new { DealId = dead, OutcomeId = 3, ReasonId = 2, Notes = "stays" })).Code);
            var criteria = Json(new { AssetIds = new[] { lease.AssetId } });
            var stats = Results(Run(Manager.Value, Password, "IStatisticsService", "GetGlobalActiveDealsStats", criteria,
                "+", "IStatisticsService", "GetExecutedDealsStats", criteria,
                "+", "IStatisticsService", "GetDeadDealsStats", criteria));

            Assert.Equal(1, (int)stats[0]["Inquiry"]["TotalCount"]);
            // The inquiry deal is the only active deal, so it is 1 of 1 = 100%.
            Assert.Equal(100m, (decimal)stats[0]["Inquiry"]["RelativeCount"]);
            // 241 is the RentableAreaDiscrete that Lease.Deal gives every deal.
            Assert.Equal(241m, (decimal)stats[0]["Total"]["TotalArea"]);
            Assert.Equal(1, (int)stats[0]["NewDeals"]["TotalCount"]);
            Assert.Equal(1, (int)stats[1]["TotalDealsCount"]);
            // Rent weighted by let area: 6012.5 / 220.5 ≈ 27.2676.
            Assert.Equal(Math.Round((120.5m * 25 + 100m * 30) / 220.5m, 4), Math.Round((decimal)stats[1]["StartingRent"], 4));
            Assert.Equal(1, (int)stats[2]["TotalDealsCount"]);
            Assert.Equal(1, (int)stats[2]["OutcomeTenant"]["TotalCount"]);
            Assert.Equal(1, (int)stats[2]["ReasonPrice"]["TotalCount"]);

            var market = Json(new { Assets = new[] { lease.AssetId }, PageSize = 10 });
            var clients = Results(Run(Manager.Value, Password, "IMarketplaceClientService", "GetMarketplaceActiveClients", market,
                "+", "IMarketplaceClientService", "GetMarketplacePastClients", market,
                "+", "IMarketplaceClientService", "GetMarketplaceAllClients", market));
            // Active clients count one deal (the inquiry); the tenant has no past entry, and
            // across all clients it has three deals: executed, active and dead.
            Assert.Equal(1, (int)clients[0].Single()["DealsNumber"]);
            Assert.Empty(clients[1]);
            Assert.Equal(3, (int)clients[2].Single()["DealsNumber"]);
            Assert.Contains(Result(Run(Manager.Value, Password, "IMarketplaceClientService", "GetMarketplaceClientById", lease.ClientId.ToString()))["ActiveDeals"], d => (int)d["Id"] == inquiry);
        }

        /// <summary>
        /// The JSON results of calls chained with "+".
        /// </summary>
        /// <summary>
        /// An asset in a market of its own with two units of 120.5 m² on one floor, a tenant, a
        /// deal on both units and the master contract made from it (100 m² of the second unit
        /// let; rents 25 and 30 a m²), all by the broker's manager.
        /// </summary>
        private class Lease
        {
            /// <summary>
            /// Ids of what Make creates, filled in the order the later calls need them.
            /// </summary>
            public int AssetId, ClientId, DealId, MasterId, MarketId, AssetObjectId;
            public int[] SpaceIds;
            public DateTime Start;
            public DateTime? End;

            /// <summary>
            /// Each call makes its own market and asset, so a test sees only its own contracts. The
            /// market is created as Admin because managers may not create markets.
            /// </summary>
            public static Lease Make(DateTime start, DateTime? end)
            {
                var name = Guid.NewGuid().ToString("N");
                var lease = new Lease { Start = start, End = end };
                lease.MarketId = (int)Result(Run(Admin, AdminPassword, "IMarketService", "CreateAsync", Json(new { Name = "Market " + name })))["Id"];
                // One building object with one floor, so the floor lookup below returns a single
                // entry.
                lease.AssetId = (int)Result(Run(Manager.Value, Password, "IAssetService", "CreateAsync", Json(new { State = 1, Name = "Asset " + name, BrokerId = 1, MarketId = lease.MarketId, Location = new { City = "Bern" }, AssetObjects = new[] { new { Name = "Tower A", Floors = new[] { new { Number = "1", Order = 1 } } } } })))["Id"];
                // The floor entry gives both the object id and the floor id that space creation
                // needs.
                var floor = Result(Run(Manager.Value, Password, "IFloorService", "GetObjectsForAssetAsync", lease.AssetId.ToString())).Single();
                lease.AssetObjectId = (int)floor["AssetObjectId"];
                // Two available units, 101 and 102, each 120.5 m²; their ids keep that order.
                lease.SpaceIds = new[] { "101", "102" }.Select(number => (int)Result(Run(Manager.Value, Password, "ISpaceService", "CreateAsync", lease.AssetId.ToString(), lease.AssetObjectId.ToString(), floor["Id"].ToString(),
                    Json(new { Number = number, Type = 1, RentableArea = 120.5m, AssetObjectId = lease.AssetObjectId, FloorId = (int)floor["Id"], IsAvailable = true })))["Id"]).ToArray();
                lease.ClientId = (int)Result(Run(Manager.Value, Password, "IClientService", "CreateAsync", Json(new { Name = "Tenant " + name, IndustryId = 2, Location = new { City = "Bern" } })))["Id"];
                // The deal must exist first, since the contract is made from it.
                lease.DealId = lease.Deal();
                // Both space ids pass as params, so the first is let at 120.5 m² and 25, the
                // second at 100 m² and 30.
                var master = Result(Run(Manager.Value, Password, "IContractService", "CreateAsync", lease.Request(lease.DealId, lease.SpaceIds)));
                lease.MasterId = (int)master["Id"];
                return lease;
            }

            /// <summary>
            /// A new letting deal of the tenant on both units.
            /// </summary>
            public int Deal()
            {
                // Reads ClientId, Start, MarketId, AssetId, AssetObjectId and SpaceIds, so it
                // works only once Make has set them; 241 = 2 × 120.5.
                return (int)Result(Run(Manager.Value, Password, "IDealService", "CreateAsync", Json(new
                {
                    ClientId, StartDate = Start, RentableAreaDiscrete = 241, Markets = new[] { MarketId }, SpaceTypes = new[] { 1 }, Representatives = new int[0], Attachments = new object[0], DealTypeId = 1,
                    Options = new[] { new { Objects = new[] { new { AssetId, AssetObjectId, Spaces = SpaceIds.Select(id => new { SpaceId = id }) } } } }
                })))["Id"];
            }

            public string Request(int? dealId, params int[] spaceIds)
            {
                // Area and rent go by position: index 0 gets 120.5 and 25, every later space 100
                // and 30, so Request(null, s, s) sends the same space twice with different terms.
                return Json(new { ClientId, DealId = dealId, StartsAt = Start, EndsAt = End, Spaces = spaceIds.Select((id, i) => new { SpaceId = id, RentableArea = i == 0 ? 120.5m : 100m, InPlaceRent = i == 0 ? 25 : 30, SpaceTypeId = 1 }) });
            }
        }
    }
}
