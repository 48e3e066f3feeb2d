/*
 * Drives the asset, building, floor, unit, stacking-plan and availability services end to end:
 * each call names a service interface and method for Support.Run, passes JSON arguments as
 * strings, and reads back the JSON that Result or Results takes from its output. Every test starts
 * from CreateAsset, then finds generated ids in that snapshot with Building and Unit. Names carry
 * a fresh Guid because a second asset with the same name is refused, so each test works on its own
 * rows. Calls joined by "+" go to one Run, and failures are checked by finding an exception name
 * in its Output.
 */
using System;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json.Linq;
using Xunit;
using static Melvanex.Tests.Support;

namespace Melvanex.Tests
{
    /// <summary>
    /// Assets, buildings, floors, units, the stacking plan and availability, through the example.
    /// </summary>
    public class AssetTests
    {
        /// <summary>
        /// An asset of broker 1 in a new market with buildings North (floors EG, 1) and South (EG)
        /// and three units: 101 (250 m², available, 15-20), 102A (120 m²) and 1 (80 m², available).
        /// </summary>
        public static JToken CreateAsset(string name)
        {
            // Each asset gets its own market, so market-scoped queries such as
            // GetAssetObjectByMarketsIdAsync see only this asset's buildings and units.
            var market = (int)Result(Run(Admin, AdminPassword, "IMarketService", "CreateAsync", Json(new { Name = "Market of " + name })))["Id"];
            var id = (int)Result(Run(Admin, AdminPassword, "IAssetService", "CreateAsync", Json(new
            {
                Name = name, BrokerId = 1, MarketId = market, State = 1, Location = new { City = "City " + name, Street = "Hauptstr. 1" },
                AssetObjects = new[] { new { Name = "North", IsDisplayOnStackingPlan = true, Floors = new[] { new { Number = "EG", Order = 0 }, new { Number = "1", Order = 1 } } },
                    new { Name = "South", IsDisplayOnStackingPlan = false, Floors = new[] { new { Number = "EG", Order = 0 } } } }
            })))["Id"];
            // The asset is read back because the service generates the building and floor ids, and
            // the units created below need them.
            var full = Result(Run(Admin, AdminPassword, "IAssetService", "GetFullAsync", id.ToString()));
            // Floor numbers repeat across buildings (both have "EG"), so a floor is matched on
            // number and building id together; Single throws if none or several match.
            int Floor(string building, string number) => (int)full["Floors"].Single(f => (string)f["Number"] == number && (int)f["AssetObjectId"] == Building(full, building))["Id"];
            // Serializes the flat unit object and puts the building and floor ids before its
            // closing brace, e.g. {"Number":"1",...,"IsAvailable":true} becomes
            // {...,"IsAvailable":true,"AssetObjectId":7,"FloorId":9}; every "}" is replaced, so a
            // nested object would get the ids as well.
            string Unit(string building, string floor, object unit) => Json(unit).Replace("}", $",\"AssetObjectId\":{Building(full, building)},\"FloorId\":{Floor(building, floor)}}}");
            // Each create takes the asset, building and floor ids ahead of the unit JSON, and the
            // whole batch must end with Code 0.
            Assert.Equal(0, Run(Admin, AdminPassword,
                "ISpaceService", "CreateAsync", id.ToString(), Building(full, "North").ToString(), Floor("North", "EG").ToString(), Unit("North", "EG", new { Number = "101", Type = 1, RentableArea = 250, IsAvailable = true, MinAskingPrice = 15, MaxAskingPrice = 20 }), "+",
                "ISpaceService", "CreateAsync", id.ToString(), Building(full, "North").ToString(), Floor("North", "1").ToString(), Unit("North", "1", new { Number = "102A", Type = 2, RentableArea = 120, IsAvailable = false }), "+",
                "ISpaceService", "CreateAsync", id.ToString(), Building(full, "South").ToString(), Floor("South", "EG").ToString(), Unit("South", "EG", new { Number = "1", Type = 3, RentableArea = 80, IsAvailable = true })).Code);
            // Read again so the returned snapshot holds Spaces and the totals derived from the
            // units.
            return Result(Run(Admin, AdminPassword, "IAssetService", "GetFullAsync", id.ToString()));
        }

        /// <summary>
        /// Single throws when the name is missing or shared; a rename made later does not show in
        /// an older snapshot passed here.
        /// </summary>
        public static int Building(JToken fullAsset, string name)
        {
            return (int)fullAsset["Objects"].Single(o => (string)o["Name"] == name)["Id"];
        }

        /// <summary>
        /// Units are told apart by rentable area, which is unique in the fixture (250, 120, 80);
        /// after a unit's area changes, only the old snapshot still finds it by its old area.
        /// </summary>
        public static int Unit(JToken fullAsset, decimal area)
        {
            return (int)fullAsset["Spaces"].Single(s => (decimal)s["RentableArea"] == area)["Id"];
        }

        [Fact]
        public void AssetWithItsBuildingsFloorsAndUnitsIsCreatedReadAndUpdated()
        {
            var name = "Asset " + Guid.NewGuid().ToString("N");
            var full = CreateAsset(name);
            var id = (string)full["Id"];

            Assert.Equal(new[] { "North", "South" }, full["Objects"].Select(o => (string)o["Name"]));
            Assert.Equal(3, full["Floors"].Count());
            Assert.Equal(new[] { "1", "101", "102A" }, full["Spaces"].Select(s => (string)s["Number"]).OrderBy(n => n));
            // 450 is 250 + 120 + 80, the area of all three units.
            Assert.Equal(450m, (decimal)full["TotalRentableArea"]);
            Assert.Equal(450m, (decimal)full["Vacancy"]);
            // A second asset with the same name is refused, and a market that still holds an asset
            // cannot be deleted.
            Assert.Contains("AlreadyExistsException", Run(Admin, AdminPassword, "IAssetService", "CreateAsync", Json(new { Name = name, BrokerId = 1, MarketId = (int)full["MarketId"] })).Output);
            Assert.Contains("BadRequestException", Run(Admin, AdminPassword, "IMarketService", "DeleteAsync", (string)full["MarketId"]).Output);

            var ranges = Result(Run(Admin, AdminPassword, "IAssetService", "GetAssetRanges", id));
            // Areas range over all units, 80 to 250, while the prices come from 101, the only unit
            // with asking prices, at 15 to 20.
            Assert.Equal(new[] { 80m, 250m, 15m, 20m }, new[] { "MinRentableArea", "MaxRentableArea", "MinAskingPrice", "MaxAskingPrice" }.Select(k => (decimal)ranges[k]));

            var landlord = (int)Result(Run(Admin, AdminPassword, "ILandlordService", "CreateAsync", Json(new { Name = name, BrokerId = 1 })))["Id"];
            // The update sends a new name, notes and one landlord link; GetAsync then has to show
            // both the notes and that link.
            var updated = Result(Run(Admin, AdminPassword, "IAssetService", "UpdateAsync", id, Json(new { Id = int.Parse(id), Name = name + " II", State = 1, BrokerId = 1, MarketId = (int)full["MarketId"], Notes = "renamed", Landlords = new[] { new { LandlordId = landlord } } })));
            Assert.Equal(name + " II", (string)updated["Name"]);
            var read = Result(Run(Admin, AdminPassword, "IAssetService", "GetAsync", id));
            Assert.Equal("renamed", (string)read["Notes"]);
            Assert.Equal(landlord, (int)read["Landlords"].Single()["LandlordId"]);
            // int.MaxValue serves as an id that no asset has.
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IAssetService", "GetAsync", int.MaxValue.ToString()).Output);
        }

        [Fact]
        public void AssetImageIsStoredInTheImageContainerAndReset()
        {
            var id = (string)CreateAsset("Image " + Guid.NewGuid().ToString("N"))["Id"];

            Result(Run(Admin, AdminPassword, "IAssetService", "SetImage", id, Json(new { ContentType = "image/png", ImageData = "iVBORw0KGgo=" })));
            // The blob is addressed by the URL the asset returns, with the development storage
            // credentials, so its existence can be checked directly in storage.
            var image = new CloudBlockBlob(new Uri((string)Result(Run(Admin, AdminPassword, "IAssetService", "GetAsync", id))["MainImageUrl"]), CloudStorageAccount.DevelopmentStorageAccount.Credentials);
            Assert.Contains("/asset-images/", image.Uri.AbsolutePath);
            Assert.True(image.Exists());

            // ResetImage has to delete the stored blob, not only clear the URL.
            Result(Run(Admin, AdminPassword, "IAssetService", "ResetImage", id));
            Assert.False(image.Exists());
        }

        [Fact]
        public void AssetsAreFoundByCriteriaAndPagedWithTheirCitiesMarketsAndStatistics()
        {
            var tag = Guid.NewGuid().ToString("N");
            var first = CreateAsset("Search A " + tag);
            var second = CreateAsset("Search B " + tag);
            var ids = new[] { (int)first["Id"], (int)second["Id"] };
            // Both assets contain the tag in their names, and PageSize 1 puts one asset on each
            // page.
            string Criteria(int page) => Json(new { AssetName = tag, SortBy = "name", SortDirection = 1, PageNumber = page, PageSize = 1 });

            var pages = Results(Run(Admin, AdminPassword, "IAssetService", "FindByCriteria", Criteria(1), "+", "IAssetService", "FindByCriteria", Criteria(2),
                "+", "IAssetService", "FindByCriteria", Json(new { AssetAddress = "City Search A " + tag, PageNumber = 1, PageSize = 10 }), "+", "IAssetService", "FindByCriteria", Json(new { AssetAddress = "City Search B " + tag, PageNumber = 1, PageSize = 10 })));
            // Sorted by name with SortDirection 1, page 1 holds Search B and page 2 Search A, so 1
            // sorts descending; each address search matches only its own city.
            Assert.Equal(new[] { ids[1], ids[0], ids[0], ids[1] }, pages.Select(p => (int)p["Items"].Single()["Id"]));
            Assert.Equal(new[] { ids[0] }, Result(Run(Admin, AdminPassword, "IAssetService", "GetAssetsAsync", Json(new { Cities = new[] { "City Search A " + tag } }))).Select(a => (int)a["Id"]));
            Assert.Contains("City Search B " + tag, Result(Run(Admin, AdminPassword, "IAssetService", "GetCities")).Select(c => (string)c));
            Assert.Contains((int)first["MarketId"], Result(Run(Admin, AdminPassword, "IAssetService", "GetMarketsAsync")).Select(m => (int)m["Id"]));

            var global = Result(Run(Admin, AdminPassword, "IAssetService", "GetGlobalStatsAsync", Json(new { AssetIds = ids })));
            Assert.Equal(2, (int)global["AssetsCount"]);
            // 900 is two assets of 450 each.
            Assert.Equal(900m, (decimal)global["TotalLettableArea"]);
            var statistics = Result(Run(Admin, AdminPassword, "IAssetService", "GetStatisticsAsync", ids[0].ToString()));
            Assert.Equal(450m, (decimal)statistics["TotalRentableArea"]);
            // Availability counts only the available units, 250 + 80 = 330; 102A is not available.
            Assert.Equal(330m, (decimal)statistics["Availability"]);
        }

        [Fact]
        public void BuildingsAreCreatedUpdatedListedAndDeleted()
        {
            var full = CreateAsset("Buildings " + Guid.NewGuid().ToString("N"));
            var id = (string)full["Id"];
            var north = Building(full, "North").ToString();
            // East is created with nothing but a name.
            var east = (string)Result(Run(Admin, AdminPassword, "IAssetObjectService", "CreateAssetObjectAsync", id, Json(new { Name = "East" })))["Id"];

            // Without a second argument only North is listed, though South and the new East exist;
            // passing "true" lists all three.
            Assert.Equal(new[] { "North" }, Result(Run(Admin, AdminPassword, "IAssetObjectService", "GetAssetObjectsForAssetAsync", id)).Select(o => (string)o["Name"]));
            Assert.Equal(3, Result(Run(Admin, AdminPassword, "IAssetObjectService", "GetAssetObjectsForAssetAsync", id, "true")).Count());
            Assert.Equal("North Tower", (string)Result(Run(Admin, AdminPassword, "IAssetObjectService", "UpdateAssetObjectAsync", north, id, Json(new { Id = int.Parse(north), Name = "North Tower", AssetId = int.Parse(id), BrokerId = 1, IsDisplayOnStackingPlan = true, Location = new { Latitude = 47.5m } })))["Name"]);
            Assert.Equal("North Tower", (string)Result(Run(Admin, AdminPassword, "IAssetObjectService", "GetAssetObjectByIdAsync", north, id))["Name"]);
            Assert.Equal(new[] { "EG", "1" }, Result(Run(Admin, AdminPassword, "IAssetObjectService", "GetFullAssetObjectByIdAsync", north, id))["Floors"].Select(f => (string)f["Number"]));
            var south = Building(full, "South");
            // A list that names an id which does not exist gives NotFoundException.
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IAssetObjectService", "UpdateAssetObjectsForAssetAsync", id, Json(new[] { new { Id = int.MaxValue, Name = "Stale" } })).Output);
            // This list names all three buildings, renaming East to East Wing and keeping South
            // off the stacking plan.
            var renamed = Result(Run(Admin, AdminPassword, "IAssetObjectService", "UpdateAssetObjectsForAssetAsync", id, Json(new[] { int.Parse(north), south, int.Parse(east) }
                .Select(o => new { Id = o, Name = o == south ? "South" : o == int.Parse(east) ? "East Wing" : "North Tower", AssetId = int.Parse(id), BrokerId = 1, IsDisplayOnStackingPlan = o != south }))));
            Assert.Equal(new[] { "East Wing", "North Tower", "South" }, renamed.Select(o => (string)o["Name"]).OrderBy(n => n));

            // With this asset's market, types [1,3] and "Available", only 101 (250, type 1) and 1
            // (80, type 3) come back; 102A is type 2 and not available.
            var byMarket = Result(Run(Admin, AdminPassword, "IAssetObjectService", "GetAssetObjectByMarketsIdAsync", Json(new[] { (int)full["MarketId"] }), "[1,3]", "null", "null", Json("Available")));
            Assert.Equal(new[] { 250m, 80m }, byMarket.SelectMany(o => o["Units"]).Select(u => (decimal)u["RentableArea"]).OrderByDescending(a => a));
            // The listing carries the asset's name and the latitude that the earlier update set on
            // North.
            Assert.Contains(Result(Run(Admin, AdminPassword, "IAssetObjectService", "GetAssetObjectsAsync", "true")), o => (string)o["Id"] == north && (string)o["AssetName"] == (string)full["Name"] && (decimal?)o["Location"]["Latitude"] == 47.5m);

            Result(Run(Admin, AdminPassword, "IAssetObjectService", "DeleteAssetObject", east, id));
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IAssetObjectService", "GetAssetObjectByIdAsync", east, id).Output);
        }

        [Fact]
        public void FloorsAreCreatedAsARangeUpdatedListedAndDeleted()
        {
            var full = CreateAsset("Floors " + Guid.NewGuid().ToString("N"));
            var id = (string)full["Id"];
            var north = Building(full, "North").ToString();

            // The third argument is the number of floors: "2" adds floors "2" and "3", with orders
            // 2 and 3, after North's existing EG and 1.
            var range = Result(Run(Admin, AdminPassword, "IFloorService", "CreateRangeAsync", id, north, "2", "true"));
            Assert.Equal(new[] { "2", "3" }, range.Select(f => (string)f["Number"]));
            Assert.Equal(new[] { 2, 3 }, range.Select(f => (int)f["Order"]));
            var top = (string)range.Last()["Id"];
            var ground = (string)full["Floors"].First(f => (string)f["Number"] == "EG" && (string)f["AssetObjectId"] == north)["Id"];

            Assert.Equal("Roof", (string)Result(Run(Admin, AdminPassword, "IFloorService", "UpdateAsync", top, id, north, Json(new { Number = "Roof", Order = 9 })))["Number"]);
            Assert.Equal("Roof", (string)Result(Run(Admin, AdminPassword, "IFloorService", "GetByIdAsync", top, id, north))["Number"]);
            Assert.Equal(new[] { "101" }, Result(Run(Admin, AdminPassword, "IFloorService", "GetFullObjectByIdAsync", ground, id, north))["Spaces"].Select(s => (string)s["Number"]));
            // North now has EG, 1, 2 and the renamed Roof, 4 in all; the asset adds South's EG for
            // 5.
            Assert.Equal(4, Result(Run(Admin, AdminPassword, "IFloorService", "GetObjectsForAssetObjectAsync", id, north)).Count());
            Assert.Equal(5, Result(Run(Admin, AdminPassword, "IFloorService", "GetObjectsForAssetAsync", id)).Count());

            // Deleting the ground floor also removes unit 101 (250), which stood on it.
            Result(Run(Admin, AdminPassword, "IFloorService", "DeleteAsync", ground, id, north));
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IFloorService", "GetByIdAsync", ground, id, north).Output);
            Assert.DoesNotContain(Result(Run(Admin, AdminPassword, "IAssetService", "GetFullAsync", id))["Spaces"], s => (decimal)s["RentableArea"] == 250m);
            // The deleted floor's id makes the bulk update fail.
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IFloorService", "UpdateFloorsForAssetObjectAsync", id, north, Json(new[] { new { Id = int.Parse(ground), Number = "EG", Order = 0 } })).Output);
            // A list with only the top floor leaves North with that single floor, so floors
            // missing from the list are dropped.
            var kept = Result(Run(Admin, AdminPassword, "IFloorService", "UpdateFloorsForAssetObjectAsync", id, north, Json(new[] { new { Id = int.Parse(top), Number = "Top", Order = 9 } })));
            Assert.Equal("Top", (string)kept.Single()["Number"]);
            Assert.Single(Result(Run(Admin, AdminPassword, "IFloorService", "GetObjectsForAssetObjectAsync", id, north)));
            // After top is renamed "2", creating one more floor numbers it "3", one past the
            // highest number; [1][0] is the first floor the second call returns.
            Assert.Equal("3", (string)Results(Run(Admin, AdminPassword, "IFloorService", "UpdateAsync", top, id, north, Json(new { Number = "2", Order = 9 }), "+", "IFloorService", "CreateRangeAsync", id, north, "1", "false"))[1][0]["Number"]);
        }

        [Fact]
        public void UnitsAreUpdatedSearchedSummedArchivedAndDeleted()
        {
            var full = CreateAsset("Units " + Guid.NewGuid().ToString("N"));
            var id = (string)full["Id"];
            var north = Building(full, "North").ToString();
            var big = Unit(full, 250).ToString();
            var small = Unit(full, 80).ToString();
            var middle = full["Spaces"].Single(s => (decimal)s["RentableArea"] == 120m);

            // Unit 101 is renumbered 201, grown to 300 and moved onto 102A's floor (North "1");
            // that floor id goes in both the arguments and the body.
            var updated = Result(Run(Admin, AdminPassword, "ISpaceService", "UpdateAsync", big, id, north, (string)middle["FloorId"], Json(new { Number = "201", Type = 1, RentableArea = 300, FloorId = (int)middle["FloorId"], IsAvailable = true, MinAskingPrice = 16, MaxAskingPrice = 22 })));
            Assert.Equal(300m, (decimal)updated["RentableArea"]);
            Assert.Equal("201", (string)updated["Number"]);
            Assert.Equal("201", (string)Result(Run(Admin, AdminPassword, "ISpaceService", "GetFullByIdAsync", big, id))["Number"]);
            // 102A is made available here, so both North units count as available below.
            Assert.Equal(120m, (decimal)Result(Run(Admin, AdminPassword, "ISpaceService", "UpdateBasicDataAsync", Json(new { Id = (int)middle["Id"], AssetId = int.Parse(id), Type = 2, RentableArea = 120, IsAvailable = true })))["RentableArea"]);
            Assert.Equal(new[] { "102A", "201" }, Result(Run(Admin, AdminPassword, "ISpaceService", "GetSpacesForFloorAsync", id, north, (string)middle["FloorId"])).Select(s => (string)s["Number"]).OrderBy(n => n));
            Assert.Equal(2, Result(Run(Admin, AdminPassword, "ISpaceService", "GetSpacesForAssetObjectAsync", id, north)).Count());
            Assert.Equal(3, Result(Run(Admin, AdminPassword, "ISpaceService", "GetSpacesForAssetAsync", id)).Count());
            // Types [1,2] on North give 201 (300) and 102A (120), both available by now.
            Assert.Equal(new[] { 300m, 120m }, Result(Run(Admin, AdminPassword, "ISpaceService", "GetAvailableSpaces", id, north, "[1,2]")).Select(s => (decimal)s["RentableArea"]).OrderByDescending(a => a));

            var criteria = new { AssetIds = new[] { int.Parse(id) }, SortBy = "area", SortDirection = 1, PageNumber = 1, PageSize = 2 };
            var search = Result(Run(Admin, AdminPassword, "ISpaceService", "FindByCriteriaAsync", Json(criteria)));
            // Sorted by area with direction 1, largest first; PageSize 2 leaves the 80 unit out of
            // Items.
            Assert.Equal(new[] { 300m, 120m }, search["Items"].Select(s => (decimal)s["RentableArea"]));
            // The stats cover every match, not just the page: 300 + 120 + 80 = 500, across 3
            // units.
            Assert.Equal(500m, (decimal)Result(Run(Admin, AdminPassword, "ISpaceService", "GetStatsByCriteriaAsync", Json(criteria)))["TotalSpacesArea"]);
            Assert.Equal(3, (int)Result(Run(Admin, AdminPassword, "ISpaceService", "GetSpaceStatsAsync", Json(criteria)))["SpaceNumber"]);

            Assert.True((bool)Result(Run(Admin, AdminPassword, "ISpaceService", "CheckRequirementsForArchiving", id, small))["Result"]);
            Result(Run(Admin, AdminPassword, "ISpaceService", "Archive", id, small));
            // Archiving the 80 unit takes it out of the sum, 500 - 80 = 420; unarchiving brings
            // the 500 back.
            Assert.Equal(420m, (decimal)Result(Run(Admin, AdminPassword, "ISpaceService", "GetStatsByCriteriaAsync", Json(criteria)))["TotalSpacesArea"]);
            Result(Run(Admin, AdminPassword, "ISpaceService", "UnArchive", id, small));
            Assert.Equal(500m, (decimal)Result(Run(Admin, AdminPassword, "ISpaceService", "GetStatsByCriteriaAsync", Json(criteria)))["TotalSpacesArea"]);
            Result(Run(Admin, AdminPassword, "ISpaceService", "DeleteAsync", small, id));
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "ISpaceService", "GetByIdAsync", small, id).Output);
        }

        [Fact]
        public void StackingPlanShowsTheVisibleBuildingsFloorsAndAvailabilityIsRecordedDaily()
        {
            var full = CreateAsset("Plan " + Guid.NewGuid().ToString("N"));
            var id = (string)full["Id"];

            var plan = Result(Run(Admin, AdminPassword, "IStackingPlanService", "GetStackingPlanAsync", id, Building(full, "North").ToString()));
            // Only North is on the plan, and its floors EG and 1 hold 250 and 120.
            Assert.Equal(new[] { 250m, 120m }, plan["Floors"].Select(f => (decimal)f["TotalFloorArea"]));
            Assert.Equal(new[] { "101", "102A" }, plan["Floors"].SelectMany(f => f["Spaces"]).Select(s => (string)s["SpaceNumber"]));
            // South is kept off the stacking plan, so asking for it gives NotFoundException.
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IStackingPlanService", "GetStackingPlanAsync", id, Building(full, "South").ToString()).Output);

            var today = Result(Run(Admin, AdminPassword, "ISpaceAvailabilityService", "GetStats", Json(new { Assets = new[] { int.Parse(id) } }))).Single();
            Assert.Equal(DateTime.Today, (DateTime)today["Date"]);
            // The rate is available over total area in percent, 330 / 450 * 100 = 73.333...,
            // rounded to 73.33.
            Assert.Equal(Math.Round(330m / 450m * 100, 2), (decimal)today["AvailabilityRate"]);
        }

        [Fact]
        public void BrokerUsersSeeTheirBrokersAssetsAndAnAssetInADealIsNotArchived()
        {
            var full = CreateAsset("Scope " + Guid.NewGuid().ToString("N"));
            var id = (string)full["Id"];
            var user = NewEmail();
            // user belongs to broker 1, which owns the fixture asset; stranger belongs to a new
            // broker, and guest is made with 4 instead of 2 as the third argument.
            CreateConfirmedUser(user, "Secret#123", 2, 1);
            var broker = (int)Result(Run(Admin, AdminPassword, "IBrokerService", "CreateAsync", Json(new { Name = "Other " + Guid.NewGuid().ToString("N"), Currency = "EUR" })))["Id"];
            var stranger = NewEmail();
            CreateConfirmedUser(stranger, "Secret#123", 2, broker);
            var guest = NewEmail();
            CreateConfirmedUser(guest, "Secret#123", 4, 1);

            // user can read the asset but not create one; for stranger the other broker's asset
            // gives NotFoundException and an empty list rather than a security error.
            Assert.Equal((string)full["Name"], (string)Result(Run(user, "Secret#123", "IAssetService", "GetAsync", id))["Name"]);
            Assert.Contains("AppSecurityException", Run(user, "Secret#123", "IAssetService", "CreateAsync", Json(new { Name = "Denied", BrokerId = 1, MarketId = (int)full["MarketId"] })).Output);
            Assert.Contains("NotFoundException", Run(stranger, "Secret#123", "IAssetService", "GetAsync", id).Output);
            Assert.Empty(Result(Run(stranger, "Secret#123", "IAssetService", "GetAssetsAsync", "null")));
            // guest gets AppException from the asset, unit-stats and client searches.
            Assert.Contains("AppException", Run(guest, "Secret#123", "IAssetService", "GetAssetsAsync", "{}").Output);
            Assert.Contains("AppException", Run(guest, "Secret#123", "ISpaceService", "GetSpaceStatsAsync", "{}").Output);
            Assert.Contains("AppException", Run(guest, "Secret#123", "IClientService", "SearchByName", Json("Tenant"), "null").Output);

            var client = (int)Result(Run(user, "Secret#123", "IClientService", "CreateAsync", Json(new { Name = "Tenant " + id, IndustryId = 1 })))["Id"];
            var unit = full["Spaces"].Single(s => (decimal)s["RentableArea"] == 80m);
            // The deal's option points at unit 1 (80 m²) in South.
            var option = new { Objects = new[] { new { AssetId = int.Parse(id), AssetObjectId = (int)unit["AssetObjectId"], Spaces = new[] { new { SpaceId = (int)unit["Id"] } } } } };
            Result(Run(user, "Secret#123", "IDealService", "CreateAsync", Json(new { ClientId = client, StartDate = DateTime.Today, Markets = new int[0], SpaceTypes = new[] { 3 }, Representatives = new int[0], DealTypeId = 1, Options = new[] { option }, Attachments = new object[0] })));

            // With that unit in a deal, the asset can be neither archived nor moved to another
            // broker, and the unit cannot be archived.
            Assert.False((bool)Result(Run(Admin, AdminPassword, "IAssetService", "CheckRequirementsForArchiving", id))["Result"]);
            Assert.False((bool)Result(Run(Admin, AdminPassword, "IAssetService", "CheckRequirementsForBrokerChanging", id))["Result"]);
            Assert.False((bool)Result(Run(Admin, AdminPassword, "ISpaceService", "CheckRequirementsForArchiving", id, (string)unit["Id"]))["Result"]);
            Assert.Contains("BadRequestException", Run(Admin, AdminPassword, "IAssetService", "MoveToArchiveAsync", id).Output);

            // A fresh asset with no deal archives and reports State Archived.
            var free = (string)CreateAsset("Free " + Guid.NewGuid().ToString("N"))["Id"];
            Assert.Equal("Archived", (string)Result(Run(Admin, AdminPassword, "IAssetService", "MoveToArchiveAsync", free))["State"]);
        }
    }
}
