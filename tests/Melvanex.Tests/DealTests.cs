/*
 * Exercises the deal-related services end to end by running service calls as different users and
 * checking the JSON or error text they print. Every test goes through one lazily built Fixture.
 * The Fixture creates a broker, a market, an asset with two units, a tenant with two contacts and
 * two deals, so the tests share and partly change that data. A call is written as strings: a
 * service, a method and its arguments. Several calls joined by "+" run in one go, and Results
 * returns their outputs in call order while Result reads a single one. Failures are checked by the
 * exception name in the output, and isolation by repeating a call as the user of another broker.
 */
using System;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using Newtonsoft.Json.Linq;
using Xunit;
using static Melvanex.Tests.Support;

namespace Melvanex.Tests
{
    /// <summary>
    /// Tenants, contacts, deals, deal comments, history and deal statistics, through the example, on
    /// a broker of their own: an asset with two buildings and a unit in each, a tenant with two
    /// contacts and two deals on the units (B in negotiation).
    /// </summary>
    public class DealTests
    {
        /// <summary>
        /// One password shared by all three fixture users and by NewClientOf.
        /// </summary>
        private const string Password = "Secret#123";

        /// <summary>
        /// Lazy builds the fixture once, on the first access to F, and every test in the class then
        /// shares it. Most tests that change a deal create their own with NewDeal; the document
        /// test adds an attachment to DealB itself.
        /// </summary>
        private static readonly Lazy<Fixture> Shared = new Lazy<Fixture>(() => new Fixture());

        private static Fixture F => Shared.Value;

        [Fact]
        public void TenantsAreCreatedListedUpdatedAndSearchedWithinTheBroker()
        {
            // A fresh name keeps tenants apart, since a second tenant with an existing name is
            // refused, as the last create below shows.
            var name = "Tenant " + Guid.NewGuid().ToString("N");
            var id = (int)Result(F.AsUser("IClientService", "CreateAsync", Json(new { Name = name, IndustryId = 1, Location = new { City = "Mainz" } })))["Id"];
            var basic = Json(new { Id = id, Name = name + " AG", IndustryId = 2, ShortName = "T" });

            // The six calls run in this order in one run. r[1] shows the name set by
            // UpdateBasicDataAsync, r[2] is UpdateAsync's own result, and GetAsync at r[3] already
            // reads the SE name that replaced the AG one.
            var r = Results(F.AsUser("IClientService", "GetAllAsync", "+", "IClientService", "UpdateBasicDataAsync", basic,
                "+", "IClientService", "UpdateAsync", Json(new { Id = id, Name = name + " SE", IndustryId = 2, State = "Active", Notes = "n", Location = new { City = "Bonn" } }),
                "+", "IClientService", "GetAsync", id.ToString(), "+", "IClientService", "SearchByName", Json(name), "null", "+", "IClientService", "GetFullClientAsync", F.ClientId.ToString()));

            Assert.Contains(r[0], c => (int)c["Id"] == id && (int)c["BrokerId"] == F.BrokerId);
            Assert.Equal(name + " AG", (string)r[1]["Name"]);
            Assert.Equal("Bonn", (string)r[2]["Location"]["City"]);
            Assert.Equal(name + " SE", (string)r[3]["Name"]);
            // The search with the first name still finds the tenant after the renames, since that
            // name is a prefix of the stored SE name.
            Assert.Equal(new[] { id }, r[4].Select(c => (int)c["Id"]));
            // The fixture's tenant has the two contacts Anna and Bert.
            Assert.Equal(2, r[5]["Representatives"].Count());
            Assert.Contains("AlreadyExistsException", F.AsUser("IClientService", "CreateAsync", Json(new { Name = name + " SE", IndustryId = 1 })).Output);

            // Both calls run as the seeded broker's user. The search gives an empty list instead
            // of an error, while the update of the foreign tenant is refused, so the output holds
            // both.
            var other = F.AsOther("IClientService", "SearchByName", Json(name), "null", "+", "IClientService", "UpdateBasicDataAsync", basic);
            Assert.Contains("[]", other.Output);
            Assert.Contains("AppSecurityException", other.Output);
        }

        [Fact]
        public void ContactsKeepOneMainContactAndAreSearchedUpdatedAndDeleted()
        {
            var client = NewClient();
            // A fresh tenant has no contacts, and its first contact without IsMain is expected to
            // be rejected.
            Assert.Contains("BadRequestException", F.AsUser("IRepresentativeService", "CreateAsync", Json(new { Name = "Side" }), client.ToString()).Output);
            var main = (int)Result(F.AsUser("IRepresentativeService", "CreateAsync", Json(new { Name = "Main", IsMain = true }), client.ToString()))["Id"];
            var side = (int)Result(F.AsUser("IRepresentativeService", "CreateAsync", Json(new { Name = "Side", Email = "side@example.test" }), client.ToString()))["Id"];

            // A second contact with the same name is expected to fail as already existing, even
            // without IsMain.
            Assert.Contains("AlreadyExistsException", F.AsUser("IRepresentativeService", "CreateAsync", Json(new { Name = "Main" }), client.ToString()).Output);
            // The update omits IsMain, which would leave the tenant without a main contact, and is
            // expected to be rejected.
            Assert.Contains("BadRequestException", F.AsUser("IRepresentativeService", "UpdateAsync", Json(new { Id = main, Name = "Main" }), client.ToString()).Output);
            // Making the side contact main takes IsMain away from the old one, as r[1] shows. The
            // search for "bos" finds that contact by its position "Boss". The listing at r[3] puts
            // the new main contact first. The old main contact is deleted last in the same run.
            var r = Results(F.AsUser("IRepresentativeService", "UpdateAsync", Json(new { Id = side, Name = "Side", Position = "Boss", IsMain = true }), client.ToString(),
                "+", "IRepresentativeService", "GetByIdAndClientIdAsync", client.ToString(), main.ToString(), "+", "IRepresentativeService", "Search", client.ToString(), Json("bos"), "null",
                "+", "IRepresentativeService", "GetAllByClientIdAsync", client.ToString(), "+", "IRepresentativeService", "DeleteAsync", main.ToString(), client.ToString()));

            Assert.Equal("Boss", (string)r[0]["Position"]);
            Assert.False((bool)r[1]["IsMain"]);
            Assert.Equal(new[] { side }, r[2].Select(c => (int)c["Id"]));
            Assert.Equal(new[] { side, main }, r[3].Select(c => (int)c["Id"]));
            // Once deleted, the contact is not found.
            Assert.Contains("NotFoundException", F.AsUser("IRepresentativeService", "GetByIdAndClientIdAsync", client.ToString(), main.ToString()).Output);
            // Another broker's user gets NotFound rather than a security error for a contact that
            // exists.
            Assert.Contains("NotFoundException", F.AsOther("IRepresentativeService", "GetByIdAndClientIdAsync", client.ToString(), side.ToString()).Output);
        }

        [Fact]
        public void CreatedDealIsReadInFullWithItsUnitsContactsAndDocument()
        {
            // DealA was created by the fixture with unit 101 on object A, both contacts, the offer
            // document and the fixture user as lead.
            var deal = Result(F.AsUser("IDealService", "GetFullAsync", F.DealA.ToString()));

            Assert.Equal(F.ClientId, (int)deal["Client"]["Id"]);
            // Stage 1 is the starting stage; the history test shows it as Inquiry.
            Assert.Equal(1, (int)deal["DealStageId"]);
            Assert.Equal(new[] { F.MarketId }, deal["Markets"].Select(m => (int)m["Id"]));
            Assert.Equal(new[] { F.SpaceA }, deal["Options"].SelectMany(o => o["Objects"]).SelectMany(o => o["Spaces"]).Select(s => (int)s["SpaceId"]));
            Assert.Equal("A", (string)deal["Options"][0]["Objects"][0]["AssetObjectName"]);
            Assert.Equal("101", (string)deal["Options"][0]["Objects"][0]["Spaces"][0]["Name"]);
            // Both sides are sorted because the order of representatives is not what is checked.
            Assert.Equal(new[] { F.Contacts[0], F.Contacts[1] }.OrderBy(i => i), deal["Representatives"].Select(r => (int)r["Id"]).OrderBy(i => i));
            Assert.Equal("offer.txt", (string)deal["Attachments"].Single()["Name"]);
            Assert.Equal("Offer", (string)deal["Attachments"].Single()["Type"]);
            // The URL points into the deal-attachments blob container, which the document test
            // reads directly.
            Assert.Contains("/deal-attachments/", (string)deal["Attachments"].Single()["URL"]);
            Assert.Equal(F.UserId, (int)deal["LeadUser"]["Id"]);
            Assert.Equal(F.UserId, (int)deal["CreatedBy"]);

            // NewClientOf logs in as the other broker's user, so this deal names a foreign tenant
            // and is expected to be refused.
            Assert.Contains("BadRequestException", F.AsUser("IDealService", "CreateAsync", DealRequest(NewClientOf(F.Other))).Output);
        }

        [Fact]
        public void DealSearchFiltersSortsAndPagesWithinTheBroker()
        {
            // Filtering by the fixture's asset matches only deals with an option on it. Deals from
            // NewDeal have no options, which leaves just DealA and DealB.
            var criteria = new { AssetIds = new[] { F.AssetId }, SortBy = "startDate", SortDirection = 0, PageNumber = 1, PageSize = 10 };
            // Sorted by start date with direction 0, DealA (January) comes before DealB (March).
            // Page 2 of size 1 with no direction is DealB, so the default behaves like 0.
            // Direction 1 reverses the order, so page 2 is DealA. The stage filter leaves only
            // DealB, which the fixture moved to stage 3.
            var r = Results(F.AsUser("IDealService", "FindByCriteria", Json(criteria),
                "+", "IDealService", "FindByCriteria", Json(new { criteria.AssetIds, criteria.SortBy, PageNumber = 2, PageSize = 1 }),
                "+", "IDealService", "FindByCriteria", Json(new { criteria.AssetIds, criteria.SortBy, SortDirection = 1, PageNumber = 2, PageSize = 1 }),
                "+", "IDealService", "FindByCriteria", Json(new { criteria.AssetIds, Stages = new[] { "Negotiating" }, PageNumber = 1, PageSize = 10 }))).Select(p => p["Items"]).ToArray();

            Assert.Equal(new[] { F.DealA, F.DealB }, r[0].Select(d => (int)d["Id"]));
            // No test changes DealA, so its latest history entry is still the creation one.
            Assert.Equal("Initial creation", (string)r[0][0]["LastUpdate"]["Content"]);
            Assert.Equal(F.UserId, (int)r[0][0]["LeadUser"]["Id"]);
            // Spaces in a search item are unit names, such as "101".
            Assert.Equal(new[] { "101" }, r[0][0]["Spaces"].Select(s => (string)s));
            Assert.Equal(new[] { F.DealB }, r[1].Select(d => (int)d["Id"]));
            Assert.Equal(new[] { F.DealA }, r[2].Select(d => (int)d["Id"]));
            Assert.Equal(new[] { F.DealB }, r[3].Select(d => (int)d["Id"]));
            // The same criteria run by the other broker's user give an empty page, not an error.
            Assert.Empty(Result(F.AsOther("IDealService", "FindByCriteria", Json(criteria)))["Items"]);
        }

        [Fact]
        public void HistoryTellsUpdatesAndStageChangesInTheCallersLocale()
        {
            var deal = NewDeal();
            // Replaces the 100-200 area range from DealRequest with a single 450 and sets the user
            // as lead; the history text below reports both changes.
            var update = Json(new { Id = deal, ClientId = F.ClientId, StartDate = "2027-05-01T00:00:00", RentableAreaDiscrete = 450, Markets = new[] { F.MarketId }, SpaceTypes = new[] { 1 }, DealTypeId = 1, LeadUserId = F.UserId });
            // Stage 2 is Viewing, as the expected history text shows.
            var r = Results(F.AsUser("IDealService", "UpdateAsync", update, "+", "IDealService", "SetStage", deal.ToString(), "2", "+", "IDealService", "GetHistoryAsync", deal.ToString()));
            var english = r[2];
            Assert.Equal(450m, (decimal)r[0]["RentableAreaDiscrete"]);
            // The fixture gave the German user LocaleId 2. The same history therefore comes back
            // with "[DEU]"-prefixed texts and German stage names.
            var german = Result(F.AsGerman("IDealService", "GetHistoryAsync", deal.ToString()));

            // History entries come newest first.
            Assert.Equal(new[] { "Stage changed", "Deal details updated", "Deal created" }, english.Select(h => (string)h["Action"]));
            Assert.Equal("Stage changed from Inquiry to Viewing", (string)english[0]["Content"]);
            Assert.Contains("Deal Lead Test User added", (string)english[1]["Content"]);
            Assert.Contains("Required area changed from 100-200 m<sup>2</sup> to 450 m<sup>2</sup>", (string)english[1]["Content"]);
            Assert.Equal(new[] { "[DEU] Stage changed", "[DEU] Deal details updated", "[DEU] Deal created" }, german.Select(h => (string)h["Action"]));
            Assert.Equal("[DEU] Stage changed from Anfrage to Besichtigung", (string)german[0]["Content"]);
            Assert.Contains("[DEU] Deal Lead Test User added", (string)german[1]["Content"]);
            // Stage 99 does not exist.
            Assert.Contains("NotFoundException", F.AsUser("IDealService", "SetStage", deal.ToString(), "99").Output);
            Assert.Contains("AppSecurityException", F.AsOther("IDealService", "GetHistoryAsync", deal.ToString()).Output);
        }

        [Fact]
        public void StageChangesStampTheStagesPassedAndMovingBackClearsThem()
        {
            var deal = NewDeal();
            // Activity is read three times: before any change, after moving the new deal from
            // stage 1 to 3, and after moving it back to 1.
            var r = Results(F.AsUser("IDealService", "GetActivityStats", "+", "IDealService", "SetStage", deal.ToString(), "3", "+", "IDealService", "GetActivityStats",
                "+", "IDealService", "SetStage", deal.ToString(), "1", "+", "IDealService", "GetActivityStats"));
            var before = Today(r[0]);
            var forward = Today(r[2]);
            var back = Today(r[4]);

            // Jumping from 1 to 3 stamps both Viewing and Negotiating for today, so the
            // differences for Inquiries, Viewing, Negotiating and UnderOffer are 0, 1, 1, 0.
            // Inquiries stays the same because the deal was created before the first read.
            Assert.Equal(new[] { 0, 1, 1, 0 }, forward.Zip(before, (a, b) => a - b));
            // Moving back to stage 1 clears those stamps, so the counts return to their first
            // values.
            Assert.Equal(before, back);
        }

        [Fact]
        public void OptionsAreAddedKeptAndDeleted()
        {
            var deal = NewDeal();
            // Builds one option with one fully assigned object and one unit; Id 0 asks for a new
            // option.
            object Option(int id, int assetObject, int space) => new { Id = id, Objects = new[] { new { AssetObjectId = assetObject, IsFullyAssigned = true, Spaces = new[] { new { SpaceId = space } } } } };
            var options = Result(F.AsUser("IDealService", "UpdateOptions", deal.ToString(), Json(new[] { Option(0, F.ObjectA, F.SpaceA), Option(0, F.ObjectB, F.SpaceB) })));
            var ids = options.Select(o => (int)o["Id"]).ToArray();
            // Sends the second option by its id plus a new one for unit A and leaves out the
            // first. The result keeps the second option's id in front, drops the first and adds
            // the new one in the order sent.
            var kept = Result(F.AsUser("IDealService", "UpdateOptions", deal.ToString(), Json(new[] { Option(ids[1], F.ObjectB, F.SpaceB), Option(0, F.ObjectA, F.SpaceA) })));

            Assert.Equal(new[] { F.SpaceA, F.SpaceB }, options.Select(o => (int)o["Objects"][0]["Spaces"][0]["SpaceId"]));
            Assert.Equal(ids[1], (int)kept[0]["Id"]);
            Assert.DoesNotContain(ids[0], kept.Select(o => (int)o["Id"]));
            Assert.Equal(new[] { F.SpaceB, F.SpaceA }, kept.Select(o => (int)o["Objects"][0]["Spaces"][0]["SpaceId"]));
            // The dropped option is gone, and an option of this deal cannot be deleted through
            // DealA.
            Assert.Contains("NotFoundException", F.AsUser("IDealService", "DeleteOption", ids[0].ToString(), deal.ToString()).Output);
            Assert.Contains("NotFoundException", F.AsUser("IDealService", "DeleteOption", ids[1].ToString(), F.DealA.ToString()).Output);
            foreach (var option in Result(F.AsUser("IDealService", "GetFullAsync", deal.ToString()))["Options"])
            {
                // Code 0 marks a successful run, as the fixture also checks.
                Assert.Equal(0, F.AsUser("IDealService", "DeleteOption", (string)option["Id"], deal.ToString()).Code);
            }
            Assert.Empty(Result(F.AsUser("IDealService", "GetFullAsync", deal.ToString()))["Options"]);
            // An option without objects is still stored and gets an Id. The Id is read as a string
            // so it can be passed back as an argument.
            var empty = (string)Result(F.AsUser("IDealService", "UpdateOptions", deal.ToString(), "[{\"Objects\":[]}]"))[0]["Id"];
            // r[2] is the read taken after that option was deleted.
            Assert.Empty(Results(F.AsUser("IDealService", "GetFullAsync", deal.ToString(), "+", "IDealService", "DeleteOption", empty, deal.ToString(), "+", "IDealService", "GetFullAsync", deal.ToString()))[2]["Options"]);
            // The action text is expected exactly, trailing space included.
            Assert.Equal("Options updated ", (string)Result(F.AsUser("IDealService", "GetHistoryAsync", deal.ToString()))[0]["Action"]);
        }

        [Fact]
        public void ContactsAreAddedToAndRemovedFromADeal()
        {
            var deal = NewDeal();
            // NewDeal gives the deal only Contacts[0]. Adding the second contact and removing the
            // first leaves just the second.
            var r = Results(F.AsUser("IDealService", "AddContact", deal.ToString(), F.Contacts[1].ToString(), "+", "IDealService", "RemoveContact", deal.ToString(), F.Contacts[0].ToString(),
                "+", "IDealService", "GetFullAsync", deal.ToString()));

            Assert.Equal(new[] { F.Contacts[1] }, r[2]["Representatives"].Select(c => (int)c["Id"]));
            // No contact has id int.MaxValue.
            Assert.Contains("NotFoundException", F.AsUser("IDealService", "AddContact", deal.ToString(), int.MaxValue.ToString()).Output);
            Assert.Contains("AppSecurityException", F.AsOther("IDealService", "AddContact", deal.ToString(), F.Contacts[0].ToString()).Output);
        }

        [Fact]
        public void DocumentsAreUploadedToTheDealContainerAndDownloaded()
        {
            // Sixteen random bytes from a new GUID, base64 encoded, so the download can only match
            // this upload.
            var data = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            // Document type 2 comes back as "Floor plan", while type 3 in the fixture is "Offer".
            var attachment = Result(F.AsUser("IDealService", "UploadDocument", F.DealB.ToString(), "2", Json(new { FileData = data, ContentType = "text/plain", OriginalFileName = "plan.txt" })));
            var r = Results(F.AsUser("IDealService", "GetDocument", F.DealB.ToString(), (string)attachment["Id"], "+", "IDealService", "GetHistoryAsync", F.DealB.ToString()));
            var file = r[0];
            // Reads the blob straight from the local development storage account, in the
            // deal-attachments container, under the UniqueFileName that GetDocument reported.
            var blob = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudBlobClient().GetContainerReference("deal-attachments").GetBlockBlobReference((string)file["UniqueFileName"]);

            Assert.Equal("plan.txt", (string)attachment["Name"]);
            Assert.Equal("Floor plan", (string)attachment["Type"]);
            Assert.EndsWith((string)file["UniqueFileName"], (string)attachment["URL"]);
            Assert.Equal(data, (string)file["Data"]);
            Assert.Equal("plan.txt", (string)file["OriginalFileName"]);
            Assert.True(blob.Exists());
            Assert.Contains("Floor plan plan.txt added", r[1].Select(h => (string)h["Content"]));
            // The attachment can be read only through its own deal and by its own broker.
            Assert.Contains("NotFoundException", F.AsUser("IDealService", "GetDocument", F.DealA.ToString(), (string)attachment["Id"]).Output);
            Assert.Contains("NotFoundException", F.AsOther("IDealService", "GetDocument", F.DealB.ToString(), (string)attachment["Id"]).Output);
        }

        [Fact]
        public void DeadDealKeepsWhyAndWhoAndRefusesEveryChange()
        {
            var deal = NewDeal().ToString();
            // Marks the deal dead, then reads it back, reads its history and searches with IsDead,
            // all in one run.
            var r = Results(F.AsUser("IDealService", "MakeDeadDeal", deal, Json(new { OutcomeId = 1, ReasonId = 2, Notes = "too expensive" }), "+", "IDealService", "GetFullAsync", deal,
                "+", "IDealService", "GetHistoryAsync", deal, "+", "IDealService", "FindByCriteria", Json(new { IsDead = true, PageNumber = 1, PageSize = 100 })));
            var dead = r[0];
            var document = Json(new { FileData = "eA==", OriginalFileName = "x.txt" });

            // Outcome id 1 and reason id 2 come back as their names.
            Assert.Equal("Price", (string)dead["Reason"]);
            Assert.Equal("Took competing space", (string)dead["Outcome"]);
            Assert.Equal(F.UserId, (int)dead["UserId"]);
            Assert.Equal("Test User", (string)r[1]["DeadStageInformation"]["UserName"]);
            Assert.True((bool)r[1]["IsDead"]);
            Assert.Equal("Deal marked as Dead", (string)r[2][0]["Content"]);
            // The search item is picked by id, compared as a string because deal is kept as one.
            Assert.Equal("Price", (string)r[3]["Items"].Single(d => (string)d["Id"] == deal)["DeadStageInformation"]["Reason"]);
            // Each entry is a method with its arguments. Once the deal is dead, every one of them
            // is expected to fail with BadRequestException, including marking it dead again.
            foreach (var call in new[]
            {
                new[] { "MakeDeadDeal", deal, Json(new { OutcomeId = 2, ReasonId = 1 }) },
                new[] { "UpdateAsync", Json(new { Id = int.Parse(deal), ClientId = F.ClientId, StartDate = "2027-01-01", Markets = new int[0], SpaceTypes = new int[0], DealTypeId = 1 }) },
                new[] { "UpdateOptions", deal, "[]" },
                new[] { "DeleteOption", "1", deal },
                new[] { "AddContact", deal, F.Contacts[1].ToString() },
                new[] { "RemoveContact", deal, F.Contacts[0].ToString() },
                new[] { "UploadDocument", deal, "1", document }
            })
            {
                // Puts the service name in front of each call.
                Assert.Contains("BadRequestException", F.AsUser(new[] { "IDealService" }.Concat(call).ToArray()).Output);
            }
        }

        [Fact]
        public void OnlyTheCreatorDeletesADealWithItsComments()
        {
            var deal = NewDeal().ToString();
            // A comment is added first, so the delete below runs on a deal that has comments.
            Assert.Equal(0, F.AsUser("IDealCommentService", "CreateAsync", Json(new { DealId = int.Parse(deal), Body = "bye" })).Code);

            // The German user is in the same broker but did not create the deal, and is refused
            // just like the other broker's user.
            Assert.Contains("AppSecurityException", F.AsGerman("IDealService", "DeleteAsync", deal).Output);
            Assert.Contains("AppSecurityException", F.AsOther("IDealService", "DeleteAsync", deal).Output);
            // The creator's delete and a history read run together; the read then fails because
            // the deal no longer exists.
            Assert.Contains("NotFoundException", F.AsUser("IDealService", "DeleteAsync", deal, "+", "IDealService", "GetHistoryAsync", deal).Output);
        }

        [Fact]
        public void CommentsAreAddedAndPagedNewestFirst()
        {
            var deal = NewDeal();
            // Builds one run of three CreateAsync calls, each followed by "+", and ends it with
            // FindByDealIdAsync with 0 and 2.
            var r = Results(F.AsUser(new[] { "first", "second", "third" }.SelectMany(b => new[] { "IDealCommentService", "CreateAsync", Json(new { DealId = deal, Body = b }), "+" })
                .Concat(new[] { "IDealCommentService", "FindByDealIdAsync", deal.ToString(), "0", "2" }).ToArray()));

            // The first three results are the created comments, in the order they were sent.
            Assert.Equal(new[] { "first", "second", "third" }, r.Take(3).Select(c => (string)c["Text"]));
            // With 0 and 2 the two newest come back, third then second. With 2 and 2, as read
            // next, only first remains, so the first number acts as a count to skip.
            Assert.Equal(new[] { "third", "second" }, r[3].Select(c => (string)c["Text"]));
            // A user of the same broker who did not write the comments can read them.
            Assert.Equal(new[] { "first" }, Result(F.AsGerman("IDealCommentService", "FindByDealIdAsync", deal.ToString(), "2", "2")).Select(c => (string)c["Text"]));
            Assert.Contains("NotFoundException", F.AsUser("IDealCommentService", "CreateAsync", Json(new { DealId = int.MaxValue, Body = "x" })).Output);
            Assert.Contains("AppSecurityException", F.AsOther("IDealCommentService", "FindByDealIdAsync", deal.ToString(), "0", "2").Output);
        }

        [Fact]
        public void DashboardStatisticsCountTheBrokersDeals()
        {
            var assets = Json(new[] { F.AssetId });
            // GetDealsViewingStats takes the asset list as its third argument, while the stage and
            // funnel stats take it first.
            var r = Results(F.AsUser("IDealService", "GetDealStagesStats", assets, "[]", "[]", "+", "IFunnelService", "GetDealStats", assets, "[]", "[]",
                "+", "IDealService", "GetDealsViewingStats", "[]", "[]", assets, "+", "IDealService", "GetTopDeals", "[\"Negotiation\"]", "+", "IDealService", "GetRecentDeals",
                "+", "IDealService", "GetDealLeadUsers", "+", "IDealService", "GetActivityStats"));
            var stages = r[0];
            var funnel = r[1];
            var viewing = r[2]["Items"];

            // The areas are the deals' RentableAreaDiscrete values: 700 for DealB in negotiation
            // and 300 for DealA in inquiry.
            Assert.Equal(700m, (decimal)stages["Negotiating"]["Area"]);
            Assert.Equal(300m, (decimal)stages["Inquiry"]["Area"]);
            Assert.Equal(1200m, (decimal)stages["Total"]["Area"]);
            // DealA sits at stage 1 and the fixture moved DealB to stage 3. The expected counts
            // are 2 inquiries, 1 viewing, 1 negotiating and none executed. NegotiatingPercent is
            // 50, that is 1 of 2.
            Assert.Equal(new[] { 2, 1, 1, 0 }, new[] { "InquiryCount", "ViewingCount", "NegotiatingCount", "ExecutedCount" }.Select(k => (int)funnel[k]));
            Assert.Equal(50, (int)funnel["NegotiatingPercent"]);
            // Six monthly entries, the last one stamped on the first day of the current UTC month.
            Assert.Equal(6, viewing.Count());
            Assert.Equal(new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1), (DateTime)viewing.Last()["TimeStamp"]);

            // Only DealB is in the Negotiation stage asked for.
            Assert.Equal(new[] { F.DealB }, r[3].Select(d => (int)d["Id"]));
            Assert.Contains(r[4], d => (int)d["Id"] == F.DealB && (string)d["History"]["Action"] != null);
            // The fixture's user is the only lead set on any deal of this broker.
            Assert.Equal(new[] { F.UserId }, r[5].Select(u => (int)u["Id"]));
            // At least DealA and DealB were created while the tests ran, so today's inquiries are
            // 2 or more.
            Assert.True(Today(r[6])[0] >= 2);
            // The other broker's user sees neither DealB among recent deals nor its area in the
            // stage stats.
            var other = Results(F.AsOther("IDealService", "GetRecentDeals", "+", "IDealService", "GetDealStagesStats", assets, "[]", "[]"));
            Assert.DoesNotContain(other[0], d => (int)d["Id"] == F.DealB);
            Assert.Equal(0m, (decimal)other[1]["Negotiating"]["Area"]);
        }

        /// <summary>
        /// Today's inquiries, viewings, negotiations and offers from the activity statistics.
        /// </summary>
        private static int[] Today(JToken stats)
        {
            // Picks the entry whose Date is today's local date. If no entry exists for today, all
            // four counts are 0. The key order fixes what each index means: index 0 is inquiries,
            // and the Zip comparison relies on this order.
            var day = stats.FirstOrDefault(d => (DateTime)d["Date"] == DateTime.Today);
            return new[] { "Inquiries", "Viewing", "Negotiating", "UnderOffer" }.Select(k => day == null ? 0 : (int)day[k]).ToArray();
        }

        /// <summary>
        /// The JSON each of the calls joined by "+" printed.
        /// </summary>
        private static int NewClient()
        {
            // Creates the tenant as the fixture's English user.
            return NewClientOf(F.User);
        }

        private static int NewClientOf(string user)
        {
            // Takes the user by name instead of going through F. That lets the Fixture constructor
            // call it while the Lazy is still building F.
            return (int)Result(Run(user, Password, "IClientService", "CreateAsync", Json(new { Name = "Tenant " + Guid.NewGuid().ToString("N"), IndustryId = 1 })))["Id"];
        }

        /// <summary>
        /// A deal of the fixture's tenant without options, so the asset's statistics leave it out.
        /// </summary>
        private static int NewDeal()
        {
            // Each call makes a new deal at stage 1 with only the first contact and no options or
            // attachments.
            return (int)Result(F.AsUser("IDealService", "CreateAsync", DealRequest(F.ClientId, F.Contacts[0])))["Id"];
        }

        private static string DealRequest(int client, params int[] contacts)
        {
            // The 100-200 area range is what the history test expects to see replaced by 450.
            return Json(new
            {
                ClientId = client, StartDate = "2027-01-01T00:00:00", RentableAreaMin = 100, RentableAreaMax = 200, Markets = new[] { F.MarketId }, SpaceTypes = new[] { 1 },
                Attachments = new object[0], Options = new object[0], Representatives = contacts, DealTypeId = 1
            });
        }

        /// <summary>
        /// The broker with its users (English, German, and one of the seeded broker), asset, units,
        /// tenant, contacts and the two deals.
        /// </summary>
        private sealed class Fixture
        {
            /// <summary>
            /// Field initializers run before the constructor body, so the three e-mails exist when
            /// the accounts are created.
            /// </summary>
            public readonly string User = NewEmail();
            public readonly string German = NewEmail();
            public readonly string Other = NewEmail();
            public readonly int BrokerId;
            public readonly int UserId;
            public readonly int MarketId;
            public readonly int AssetId;
            public readonly int ObjectA;
            public readonly int ObjectB;
            public readonly int SpaceA;
            public readonly int SpaceB;
            public readonly int ClientId;
            /// <summary>
            /// Contacts[0] is Anna, the main contact, and Contacts[1] is Bert.
            /// </summary>
            public readonly int[] Contacts;
            public readonly int DealA;
            public readonly int DealB;

            public Fixture()
            {
                var name = "Deals " + Guid.NewGuid().ToString("N");
                // The admin creates the broker and a market in one run, and their ids come back in
                // that order.
                var ids = Results(Run(Admin, AdminPassword, "IBrokerService", "CreateAsync", Json(new { Name = name, Currency = "EUR" }), "+", "IMarketService", "CreateAsync", Json(new { Name = name })))
                    .Select(r => (int)r["Id"]).ToArray();
                BrokerId = ids[0];
                MarketId = ids[1];
                UserId = CreateConfirmedUser(User, Password, 2, BrokerId);
                var german = CreateConfirmedUser(German, Password, 2, BrokerId);
                // Sets LocaleId 2 on the second user, which makes its history read come back in
                // German.
                Assert.Equal(0, Run(Admin, AdminPassword, "IUserService", "UpdateUserAsync", Json(new { Id = german, Email = German, DisplayName = "Deutsch", RoleId = 2, BrokerId, LocaleId = 2, State = "Active" })).Code);
                // This user belongs to broker id 1, the seeded broker, not the new one.
                CreateConfirmedUser(Other, Password, 2, 1);

                var floor = new[] { new { Number = "1", Order = 1 } };
                AssetId = (int)Result(Run(Admin, AdminPassword, "IAssetService", "CreateAsync", Json(new
                {
                    State = 1, Name = name, BrokerId, MarketId, Location = new { City = "Frankfurt" },
                    AssetObjects = new[] { new { Name = "A", IsDisplayOnStackingPlan = true, Floors = floor }, new { Name = "B", IsDisplayOnStackingPlan = true, Floors = floor } }
                })))["Id"];
                // Each object has one floor. Sorting by AssetObjectId fixes which floor counts as
                // object A, the one that gets unit 101.
                var floors = Result(Run(Admin, AdminPassword, "IFloorService", "GetObjectsForAssetAsync", AssetId.ToString())).OrderBy(f => (int)f["AssetObjectId"]).ToList();
                ObjectA = (int)floors[0]["AssetObjectId"];
                ObjectB = (int)floors[1]["AssetObjectId"];
                // Run gets the admin's login followed by the two unit calls joined by "+". Unit
                // 101 with 500 goes on object A and B1 with 700 on object B.
                var units = Results(Run(new[] { Admin, AdminPassword }.Concat(NewUnit(floors[0], "101", 500)).Concat(new[] { "+" }).Concat(NewUnit(floors[1], "B1", 700)).ToArray()));
                SpaceA = (int)units[0]["Id"];
                SpaceB = (int)units[1]["Id"];

                // ClientId must be set before the contacts, and both before the deals, because
                // NewDeal reads the ClientId and Contacts fields.
                ClientId = NewClientOf(User);
                Contacts = Results(AsUser("IRepresentativeService", "CreateAsync", Json(new { Name = "Anna", IsMain = true }), ClientId.ToString(),
                    "+", "IRepresentativeService", "CreateAsync", Json(new { Name = "Bert" }), ClientId.ToString())).Select(c => (int)c["Id"]).ToArray();
                // DealA starts in January with 300, unit 101, the user as lead and offer.txt.
                // DealB starts in March with 700 on unit B1, without lead or document.
                var deals = Results(AsUser(NewDeal("2027-01-01", 300, ObjectA, SpaceA, UserId, "offer.txt").Concat(new[] { "+" }).Concat(NewDeal("2027-03-01", 700, ObjectB, SpaceB, null, null)).ToArray()));
                DealA = (int)deals[0]["Id"];
                DealB = (int)deals[1]["Id"];
                // Moves DealB to stage 3, the negotiation stage that the search and statistics
                // tests expect.
                Assert.Equal(0, AsUser("IDealService", "SetStage", DealB.ToString(), "3").Code);
            }

            public (int Code, string Output, string Log) AsUser(params string[] call)
            {
                // Puts the English user's login in front of the call strings.
                return Run(new[] { User, Password }.Concat(call).ToArray());
            }

            public (int Code, string Output, string Log) AsGerman(params string[] call)
            {
                return Run(new[] { German, Password }.Concat(call).ToArray());
            }

            /// <summary>
            /// A broker user of the seeded broker, who must see none of this broker's data.
            /// </summary>
            public (int Code, string Output, string Log) AsOther(params string[] call)
            {
                return Run(new[] { Other, Password }.Concat(call).ToArray());
            }

            private string[] NewUnit(JToken floor, string number, int area)
            {
                // Arguments for one unit: the asset, object and floor ids as separate arguments,
                // with the object and floor ids repeated in the JSON body.
                return new[] { "ISpaceService", "CreateAsync", AssetId.ToString(), (string)floor["AssetObjectId"], (string)floor["Id"],
                    Json(new { Number = number, Type = 1, RentableArea = area, AssetObjectId = (int)floor["AssetObjectId"], FloorId = (int)floor["Id"], IsAvailable = true }) };
            }

            private string[] NewDeal(string start, int area, int assetObject, int space, int? lead, string document)
            {
                // Unlike DealRequest, these deals carry an option on the given unit, which puts
                // them in the asset's searches and statistics. They also carry a single area and
                // both contacts. When a name is given, the attachment has TypeId 3.
                return new[] { "IDealService", "CreateAsync", Json(new
                {
                    ClientId, StartDate = start, RentableAreaDiscrete = area, Markets = new[] { MarketId }, SpaceTypes = new[] { 1 }, Representatives = Contacts, DealTypeId = 1, LeadUserId = lead,
                    Options = new[] { new { Objects = new[] { new { AssetObjectId = assetObject, IsFullyAssigned = true, Spaces = new[] { new { SpaceId = space } } } } } },
                    Attachments = document == null ? new object[0] : new object[] { new { TypeId = 3, DocumentFile = new { FileData = "b2ZmZXI=", ContentType = "text/plain", OriginalFileName = document } } }
                }) };
            }
        }
    }
}
