/*
 * Checks the spreadsheet exports against one broker's data, which the nested Data fixture builds
 * once per test class through chained service calls. Export turns pairs of export method and
 * criteria JSON into one chained run as the fixture's manager. It takes each printed workbook path
 * in call order and reads the sheet through Rows, which renders date-formatted numbers as
 * yyyy-MM-dd so expectations can use Day. Results parses the JSON values a chained run prints, and
 * Data uses it to collect created ids. Every date is an offset from today in UTC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;
using static Melvanex.Tests.Support;

namespace Melvanex.Tests
{
    /// <summary>
    /// The spreadsheet exports of deals, units, contracts and marketplace clients, read back from
    /// the workbooks the example writes, on one broker's data made through the example.
    /// </summary>
    public class ExportTests : IClassFixture<ExportTests.Data>
    {
        /// <summary>
        /// One instance built once by xUnit through IClassFixture and shared by every test here;
        /// tests read its names and ids.
        /// </summary>
        private readonly Data _data;

        public ExportTests(Data data)
        {
            _data = data;
        }

        [Fact]
        public void DealExportsListActiveExecutedAndDeadDealsWithTheirTexts()
        {
            var d = _data;
            // The active export runs twice, unfiltered and then filtered by the asset id, followed
            // by executed and dead deals. Only Tenant's active deal has an option on a space of
            // that asset, so the filtered sheet holds rowA alone.
            var sheets = Export(d.Manager, "ExportActiveDealData", "{}", "ExportActiveDealData", Json(new { AssetIds = new[] { d.AssetId } }),
                "ExportExecutedDealData", "{}", "ExportDeadDealData", "{}");
            // Tenant's active deal has no discrete area, so Deal sets the range 300 to 500, shown
            // as "300 - 500 m²". Space types 1 and 2 give "Office, Retail", the stage stays
            // Inquiry, and the representative made for Tenant fills Contacts.
            var rowA = new[] { d.Tenant, "300 - 500 m²", "Office, Retail", "Inquiry", "New letting", Day(30), "Information technology", "Wiesbaden, Hauptstr 9", d.Market, null, "Rita Contact", null };

            Assert.Equal(new[] { "Company Name", "Req Size", "Req Type", "Stage", "Type", "Start Date", "Industry", "Current Location", "Markets", "Website", "Contacts", "Notes" }, sheets[0][0]);
            // Other's 120 m² deal, moved to stage 2 by SetStage in Data, reads Viewing; its start
            // lies 60 days ahead.
            Assert.Equal(new[] { d.Other, "120 m²", "Storage", "Viewing", "Renewal", Day(60), "Finance and insurance", "Mainz", d.Market, null, null, null }, sheets[0][1]);
            Assert.Equal(rowA, sheets[0][2]);
            // A header and two rows: the 75 m² and 33 m² deals are dead and the 50 m² deal is
            // executed, so none of them is active.
            Assert.Equal(3, sheets[0].Count);
            Assert.Equal(new[] { rowA }, sheets[1].Skip(1));
            // The 50 m² deal became executed when Data linked a lease to it; the second column is
            // today and Start Date keeps the deal's start, five days back.
            Assert.Equal(new[] { d.Other, Day(0), "50 m²", "Office", "Executed", "New letting", Day(-5), "Finance and insurance", d.Market, null, null, null }, sheets[2].Skip(1).Single());
            // Dead deals: Past's 33 m² deal with outcome 1 and reason 1, and Tenant's 75 m² deal
            // with outcome 2, reason 2 and its notes; the latter was made with no market, so
            // Markets is null.
            Assert.Equal(new[]
            {
                new[] { d.Past, Day(0), "33 m²", "Office", "New letting", "Legal and consulting", d.Market, "Took competing space", "Location", null, null, null },
                new[] { d.Tenant, Day(0), "75 m²", "Parking", "New letting", "Information technology", null, "Requirement withdrawn", "Price", "Too pricey", null, null }
            }, sheets[3].Skip(1));
        }

        [Fact]
        public void UnitExportsListAllAvailableAndUnavailableUnits()
        {
            var d = _data;
            var sheets = Export(d.Manager, "ExportAllUnitsData", "{}", "ExportAvailabilitiesData", "{}", "ExportUnavailabilitiesData", "{}");
            // Unit 102, leased to Other by the lease that executed the 50 m² deal: 22 per m²,
            // ending 1800 days ahead.
            var executed = new[] { "Tower A", "1", "102", "120 m²", "Office", d.Other, "--", "22 €/m²", Day(1800), "Not Available" };

            Assert.Equal(new[] { "Tower", "Floor", "Unit", "RentableArea", "Type", "Tenant", "Asking Price", "In-Place Rent", "Expiration Date", "Availability" }, sheets[0][0]);
            // All units in creation order. Asking price reads "min - max", "From min" or "--".
            // Availability is Immediate for an available unit without a running or incoming lease,
            // and 201's availability date appears as dd/MM/yyyy text, unlike the date cells Rows
            // converts. Units 1.02, 102 and 103 read Not Available. Units 202 and 204 show no
            // tenant: 202's lease expired and 204's was archived.
            Assert.Equal(new[]
            {
                new[] { "Tower A", "1", "101", "200 m²", "Office", null, "20 - 30 €/m²", null, null, "Immediate" },
                new[] { "Tower A", "1", "1.02", "150 m²", "Retail", null, "From 25 €/m²", null, null, "Not Available" },
                new[] { "Tower A", "2", "201", "80 m²", "Storage", null, "--", null, null, DateTime.UtcNow.Date.AddDays(200).ToString("dd/MM/yyyy") },
                executed,
                new[] { "Tower A", "1", "103", "90 m²", "Office", d.Tenant, "--", "18 €/m²", Day(1000), "Not Available" },
                new[] { "Tower A", "2", "202", "60 m²", "Retail", null, "--", null, null, "Immediate" },
                new[] { "Tower A", "2", "204", "70 m²", "Office", null, "--", null, null, "Immediate" }
            }, sheets[0].Skip(1));
            // Available units only. The eighth column matches days vacant: 100 for 101, whose
            // InitialVacantSince is 100 days back, and 30 for 202, whose lease ended 30 days ago;
            // 204, whose lease was archived, has none.
            Assert.Equal(new[]
            {
                new[] { "Tower A", "1", "101", "200 m²", "Office", "Immediate", "20 - 30 €/m²", "100", null },
                new[] { "Tower A", "2", "202", "60 m²", "Retail", "Immediate", "--", "30", null },
                new[] { "Tower A", "2", "204", "70 m²", "Office", "Immediate", "--", null, null }
            }, sheets[1].Skip(1));
            // The unavailable units, again in creation order.
            Assert.Equal(new[] { "1.02", "201", "102", "103" }, sheets[2].Skip(1).Select(r => r[2]));
            // Row 3 is unit 102. This sheet lacks the Asking Price and Availability columns, so
            // the expected row is the all-units row without index 6 and index 9.
            Assert.Equal(executed.Take(6).Concat(executed.Skip(7).Take(2)), sheets[2][3]);
        }

        [Fact]
        public void ContractExportsListInPlaceIncomingExpiredAndArchivedContracts()
        {
            var d = _data;
            var sheets = Export(d.Manager, "ExportInPlaceContractsData", "{}", "ExportInComingContractsData", "{}", "ExportExpiredContractsData", "{}", "ExportArchivedContractsData", "{}");
            // The Assets column joins the asset name and the tower name with " - ".
            var assets = d.Asset + " - Tower A";

            Assert.Equal(new[] { "Tenant", "Start Date", "End Date", "Rentable Area", "Total Rent", "Rent", "Assets", "Units" }, sheets[0][0]);
            // Total Rent is area times rent per m², 120 × 22 = 2640; expected amounts are
            // formatted with N2 in the test process's current culture.
            Assert.Equal(new[] { d.Other, Day(-5), Day(1800), $"{120m:N2} m²", $"{2640m:N2} €", $"{22m:N2} €/m²", assets, "102" }, sheets[0].Skip(1).Single());
            // Incoming: Tenant's lease of 103 starting in 60 days, 90 × 18 = 1620.
            Assert.Equal(new[] { d.Tenant, Day(60), Day(1000), $"{90m:N2} m²", $"{1620m:N2} €", $"{18m:N2} €/m²", assets, "103" }, sheets[1].Skip(1).Single());
            // Expired: Other's lease of 202, 60 × 15 = 900. The archived row below is 204's lease,
            // 70 × 12 = 840, whose end still lies ahead.
            Assert.Equal(new[] { d.Other, Day(-800), Day(-30), $"{60m:N2} m²", $"{900m:N2} €", $"{15m:N2} €/m²", assets, "202" }, sheets[2].Skip(1).Single());
            Assert.Equal(new[] { d.Tenant, Day(-10), Day(900), $"{70m:N2} m²", $"{840m:N2} €", $"{12m:N2} €/m²", assets, "204" }, sheets[3].Skip(1).Single());
        }

        [Fact]
        public void MarketplaceExportsCountTheActivePastAndAllDealsOfEachClient()
        {
            var d = _data;
            var sheets = Export(d.Manager, "ExportMarkertplaceActiveClientsData", "{}", "ExportMarkertplacePastClientsData", "{}", "ExportMarkertplaceAllClientsData", "{}");

            Assert.Equal(new[] { "Company", "Industry", "Active Deals", "Active Area", "Last Updated" }, sheets[0][0]);
            // Active counts: Other has the 120 m² deal; Tenant's ranged deal counts with its
            // maximum, 500 m².
            Assert.Equal(new[]
            {
                new[] { d.Other, "Finance and insurance", "1", $"{120m:N2} m²", null },
                new[] { d.Tenant, "Information technology", "1", $"{500m:N2} m²", null }
            }, sheets[0].Skip(1));
            Assert.Equal(new[] { "Company", "Industry", "Past Deals", "Past Area", "Last Updated" }, sheets[1][0]);
            // Past appears here through its 33 m² dead deal; Tenant's dead 75 m² deal does not put
            // Tenant in this sheet.
            Assert.Equal(new[] { new[] { d.Past, "Legal and consulting", "1", $"{33m:N2} m²", null } }, sheets[1].Skip(1));
            // All deals per client: Other 120 + 50 = 170 (active and executed), Tenant 500 + 75 =
            // 575 (active and dead).
            Assert.Equal(new[]
            {
                new[] { d.Other, "Finance and insurance", "2", $"{170m:N2} m²", null },
                new[] { d.Past, "Legal and consulting", "1", $"{33m:N2} m²", null },
                new[] { d.Tenant, "Information technology", "2", $"{575m:N2} m²", null }
            }, sheets[2].Skip(1));
        }

        [Fact]
        public void ColumnsTakeTheirHeadingInTheUsersLocaleTheirWidthAndTheirDateFormat()
        {
            var email = NewEmail();
            var id = CreateConfirmedUser(email, "Secret#123", 2, _data.BrokerId);
            // The admin switches the new role 2 user of the fixture's broker to locale 2; headings
            // then carry the "[DEU] " prefix and enum texts come in German.
            Assert.Equal(0, Run(Admin, AdminPassword, "IUserService", "UpdateUserAsync", Json(new { Id = id, Email = email, DisplayName = "Test User", RoleId = 2, BrokerId = _data.BrokerId, LocaleId = 2, State = "Active" })).Code);

            using (var package = new ExcelPackage(new FileInfo(Paths(Run(email, "Secret#123", "IExportDataService", "ExportDeadDealData", "{}")).Single())))
            {
                var sheet = package.Workbook.Worksheets[1];
                var rows = Rows(sheet);

                Assert.Equal(new[] { "Company Name", "Dead Date", "Req Size", "Req Type", "Type", "Industry", "Markets", "Outcome", "Reason", "Notes", "Website", "Contacts" }.Select(h => "[DEU] " + h), rows[0]);
                // Row 2 is Tenant's dead deal. The picked cells are Company Name, Dead Date, Req
                // Size, Type, Outcome, Reason and Notes.
                Assert.Equal(new[] { _data.Tenant, Day(0), "75 m²", "Neuvermietung", "Bedarf entfallen", "Preis", "Too pricey" }, rows[2].Take(3).Concat(new[] { rows[2][4] }).Concat(rows[2].Skip(7).Take(3)));
                // Company Name is 40 wide, Notes 25, and every other column 15.
                Assert.Equal(new double[] { 40, 15, 15, 15, 15, 15, 15, 15, 15, 25, 15, 15 }, Enumerable.Range(1, 12).Select(c => sheet.Column(c).Width));
                // Row 3, column 2 is the dead date. It is stored as an OLE Automation double with
                // a date format, which is why Rows converts it.
                Assert.Equal("dd/MM/yyyy", sheet.Cells[3, 2].Style.Numberformat.Format);
                Assert.IsType<double>(sheet.Cells[3, 2].Value);
            }
        }

        /// <summary>
        /// "yyyy-MM-dd" of today (UTC) plus the days, as the date cells are read back.
        /// </summary>
        private static string Day(int days)
        {
            // Day(-5) is five days before today's UTC date, written the way Rows renders date
            // cells.
            return DateTime.UtcNow.Date.AddDays(days).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Runs the exports (method, criteria, ...) in one process as the user and reads each workbook's rows.
        /// </summary>
        private static List<List<string[]>> Export(string user, params string[] calls)
        {
            // Builds one argument list: user and password, then per pair the service, the method
            // and the criteria, with "+" before every call but the first. For ("A", "{}", "B",
            // "{}") the list is user, password, IExportDataService, A, {}, +, IExportDataService,
            // B, {}. An odd count makes calls[i + 1] throw.
            var args = new List<string> { user, "Secret#123" };
            for (var i = 0; i < calls.Length; i += 2)
            {
                // The first call gets null in the separator slot, which Where removes.
                args.AddRange(new[] { i == 0 ? null : "+", "IExportDataService", calls[i], calls[i + 1] }.Where(a => a != null));
            }

            // Each remaining output line is taken as one workbook path in call order; each package
            // is disposed once its rows are read.
            return Paths(Run(args.ToArray())).Select(path =>
            {
                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    return Rows(package.Workbook.Worksheets[1]);
                }
            }).ToList();
        }

        /// <summary>
        /// The sheet's cells as text; a date-formatted number as "yyyy-MM-dd".
        /// </summary>
        private static List<string[]> Rows(ExcelWorksheet sheet)
        {
            // Rows and columns run from 1 to the end of the sheet's used range; an empty cell
            // yields null.
            return Enumerable.Range(1, sheet.Dimension.End.Row).Select(r => Enumerable.Range(1, sheet.Dimension.End.Column).Select(c =>
            {
                var cell = sheet.Cells[r, c];
                // Only a double whose format is exactly dd/MM/yyyy counts as a date; other values
                // pass through ToString.
                return cell.Value is double number && cell.Style.Numberformat.Format == "dd/MM/yyyy"
                    ? DateTime.FromOADate(number).ToString("yyyy-MM-dd")
                    : cell.Value?.ToString();
            }).ToArray()).ToList();
        }

        /// <summary>
        /// The lines a run printed after its sign-ins: one a call, a path or JSON.
        /// </summary>
        private static List<string> Paths((int Code, string Output, string Log) run)
        {
            // Fails the test with the run's output as the message whenever the exit code is not 0.
            Assert.True(run.Code == 0, run.Output);
            // Trimming also strips a trailing "\r"; blank lines and "SignIn:" status lines are
            // dropped.
            return run.Output.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("SignIn:")).ToList();
        }

        /// <summary>
        /// The JSON results of a chained run, in call order.
        /// </summary>
        private static List<JToken> Results((int Code, string Output, string Log) run)
        {
            // Rejoining the lines restores JSON values printed over several lines;
            // SupportMultipleContent lets the reader continue after the first top-level value.
            var reader = new JsonTextReader(new StringReader(string.Join("\n", Paths(run)))) { SupportMultipleContent = true };
            var results = new List<JToken>();
            // Each Read stops at the start of the next value and ReadFrom consumes all of it. Data
            // relies on one value per call, so results[i] belongs to call i.
            while (reader.Read())
            {
                results.Add(JToken.ReadFrom(reader));
            }

            return results;
        }

        /// <summary>
        /// One new broker with a market, an asset manager, an asset (one tower, two floors, seven
        /// units), three tenants, leases in place, incoming, expired and archived, and deals active,
        /// executed by a lease and dead; dates are relative to today.
        /// </summary>
        public class Data
        {
            public readonly int BrokerId;
            public readonly int AssetId;
            public readonly string Manager = NewEmail();
            public readonly string Market = "Market " + Guid.NewGuid().ToString("N");
            public readonly string Asset;
            public readonly string Tenant;
            public readonly string Other;
            public readonly string Past;

            public Data()
            {
                // One suffix makes this instance's names unique, so rows from other runs in the
                // same database do not match.
                var suffix = Guid.NewGuid().ToString("N");
                Asset = "Asset " + suffix;
                Tenant = "Tenant " + suffix;
                Other = "Other " + suffix;
                Past = "Past " + suffix;

                // The admin creates the broker and its market in one chained run; admin[0] is the
                // broker and admin[1] the market.
                var admin = Results(Run(Admin, AdminPassword, "IBrokerService", "CreateAsync", Json(new { Name = "Broker " + suffix, Currency = "EUR", PaymentPeriodType = 1 }),
                    "+", "IMarketService", "CreateAsync", Json(new { Name = Market })));
                BrokerId = (int)admin[0]["Id"];
                var market = (int)admin[1]["Id"];
                // The manager is a confirmed role 3 user of the new broker; every later run and
                // every export signs in as this user.
                CreateConfirmedUser(Manager, "Secret#123", 3, BrokerId);

                // The asset, with one tower of two floors, comes first, then the three clients;
                // created[0] is the asset and created[1] to created[3] are the clients.
                var created = Results(Run(Manager, "Secret#123", "IAssetService", "CreateAsync",
                    Json(new { State = 1, Name = Asset, BrokerId, MarketId = market, Location = new { City = "Mainz" }, AssetObjects = new[] { new { Name = "Tower A", Floors = new[] { new { Number = "1", Order = 1 }, new { Number = "2", Order = 2 } } } } }),
                    "+", "IClientService", "CreateAsync", Json(new { Name = Tenant, IndustryId = 2, BrokerId, Location = new { City = "Wiesbaden", Street = "Hauptstr", StreetAddress = "9" } }),
                    "+", "IClientService", "CreateAsync", Json(new { Name = Other, IndustryId = 1, BrokerId, Location = new { City = "Mainz" } }),
                    "+", "IClientService", "CreateAsync", Json(new { Name = Past, IndustryId = 3, BrokerId, Location = new { City = "Mainz" } })));
                AssetId = (int)created[0]["Id"];
                int tenant = (int)created[1]["Id"], other = (int)created[2]["Id"], past = (int)created[3]["Id"];

                // The second call creates Tenant's representative, with the client id passed as
                // the trailing argument.
                var looked = Results(Run(Manager, "Secret#123", "IFloorService", "GetObjectsForAssetAsync", AssetId.ToString(),
                    "+", "IRepresentativeService", "CreateAsync", Json(new { Name = "Rita Contact", IsMain = true, IsBroker = false }), tenant.ToString()));
                // Maps floor number to floor id; the tower's id is read from the first floor's
                // AssetObjectId.
                var floors = looked[0].ToDictionary(f => (string)f["Number"], f => (int)f["Id"]);
                var tower = (int)looked[0][0]["AssetObjectId"];
                var representative = (int)looked[1]["Id"];

                var units = new[]
                {
                    new { Number = "101", Floor = "1", Type = 1, RentableArea = 200, MinAskingPrice = (int?)20, MaxAskingPrice = (int?)30, IsAvailable = true, AvailabilityDate = (DateTime?)null, InitialVacantSince = (DateTime?)Date(-100) },
                    new { Number = "1.02", Floor = "1", Type = 2, RentableArea = 150, MinAskingPrice = (int?)25, MaxAskingPrice = (int?)null, IsAvailable = false, AvailabilityDate = (DateTime?)null, InitialVacantSince = (DateTime?)null },
                    new { Number = "201", Floor = "2", Type = 3, RentableArea = 80, MinAskingPrice = (int?)null, MaxAskingPrice = (int?)null, IsAvailable = false, AvailabilityDate = (DateTime?)Date(200), InitialVacantSince = (DateTime?)null },
                    new { Number = "102", Floor = "1", Type = 1, RentableArea = 120, MinAskingPrice = (int?)null, MaxAskingPrice = (int?)null, IsAvailable = true, AvailabilityDate = (DateTime?)null, InitialVacantSince = (DateTime?)null },
                    new { Number = "103", Floor = "1", Type = 1, RentableArea = 90, MinAskingPrice = (int?)null, MaxAskingPrice = (int?)null, IsAvailable = true, AvailabilityDate = (DateTime?)null, InitialVacantSince = (DateTime?)null },
                    new { Number = "202", Floor = "2", Type = 2, RentableArea = 60, MinAskingPrice = (int?)null, MaxAskingPrice = (int?)null, IsAvailable = true, AvailabilityDate = (DateTime?)null, InitialVacantSince = (DateTime?)null },
                    new { Number = "204", Floor = "2", Type = 1, RentableArea = 70, MinAskingPrice = (int?)null, MaxAskingPrice = (int?)null, IsAvailable = true, AvailabilityDate = (DateTime?)null, InitialVacantSince = (DateTime?)null }
                };
                // One chained run creates all seven spaces, and each call passes the asset, tower
                // and floor ids before its JSON. Skip(1) drops the leading "+" so it only
                // separates calls. spaces[i] is the id of units[i]: 0 is 101, 3 is 102, 4 is 103,
                // 5 is 202 and 6 is 204.
                var spaces = Results(Run(new[] { Manager, "Secret#123" }.Concat(units.SelectMany((u, i) => new[] { "+", "ISpaceService", "CreateAsync", AssetId.ToString(), tower.ToString(), floors[u.Floor].ToString(),
                    Json(new { u.Number, u.Type, u.RentableArea, u.MinAskingPrice, u.MaxAskingPrice, AssetObjectId = tower, FloorId = floors[u.Floor], u.IsAvailable, u.AvailabilityDate, u.InitialVacantSince }) }).Skip(1)).ToArray()))
                    .Select(s => (int)s["Id"]).ToArray();

                // A lease of one whole space with rent per m² and dates as day offsets from today;
                // dealId links it to a deal.
                object Lease(int client, int space, int area, int rent, int from, int to, int? dealId = null) =>
                    new { BrokerId, ClientId = client, DealId = dealId, Spaces = new[] { new { SpaceId = space, RentableArea = area, InPlaceRent = rent, SpaceTypeId = 1 } }, StartsAt = Date(from), EndsAt = Date(to) };
                // A deal with either a discrete area or, when discrete is null, the range 300 to
                // 500.
                object Deal(int client, int? discrete, int[] markets, int[] spaceTypes, int type, int start, int[] representatives = null, object options = null) =>
                    new { ClientId = client, StartDate = Date(start), RentableAreaDiscrete = discrete, RentableAreaMin = discrete == null ? 300 : (int?)null, RentableAreaMax = discrete == null ? 500 : (int?)null,
                          Markets = markets, SpaceTypes = spaceTypes, Representatives = representatives ?? new int[0], DealTypeId = type, Options = options ?? new object[0], Attachments = new object[0] };
                // leased[0] to leased[2] are the leases of 103, 202 and 204. leased[3] is Tenant's
                // ranged deal with an option on unit 101, then come Other's 120 m², Tenant's 75
                // m², Other's 50 m² and Past's 33 m² deals.
                var leased = Results(Run(Manager, "Secret#123",
                    "IContractService", "CreateAsync", Json(Lease(tenant, spaces[4], 90, 18, 60, 1000)),
                    "+", "IContractService", "CreateAsync", Json(Lease(other, spaces[5], 60, 15, -800, -30)),
                    "+", "IContractService", "CreateAsync", Json(Lease(tenant, spaces[6], 70, 12, -10, 900)),
                    "+", "IDealService", "CreateAsync", Json(Deal(tenant, null, new[] { market }, new[] { 1, 2 }, 1, 30, new[] { representative },
                        new[] { new { Objects = new[] { new { AssetObjectId = tower, Spaces = new[] { new { SpaceId = spaces[0] } } } } } })),
                    "+", "IDealService", "CreateAsync", Json(Deal(other, 120, new[] { market }, new[] { 3 }, 2, 60)),
                    "+", "IDealService", "CreateAsync", Json(Deal(tenant, 75, new int[0], new[] { 4 }, 1, 0)),
                    "+", "IDealService", "CreateAsync", Json(Deal(other, 50, new[] { market }, new[] { 1 }, 1, -5)),
                    "+", "IDealService", "CreateAsync", Json(Deal(past, 33, new[] { market }, new[] { 1 }, 1, -20))));

                // These calls use the ids above: they archive 204's lease, move deal 4 to stage 2,
                // kill deals 5 and 7, and execute deal 6 by leasing 102 to Other with its DealId.
                // Paths here only checks the exit code.
                Paths(Run(Manager, "Secret#123", "IMasterContractService", "Archive", leased[2]["Id"].ToString(),
                    "+", "IDealService", "SetStage", leased[4]["Id"].ToString(), "2",
                    "+", "IDealService", "MakeDeadDeal", leased[5]["Id"].ToString(), Json(new { DealId = (int)leased[5]["Id"], OutcomeId = 2, ReasonId = 2, Notes = "Too pricey" }),
                    "+", "IDealService", "MakeDeadDeal", leased[7]["Id"].ToString(), Json(new { DealId = (int)leased[7]["Id"], OutcomeId = 1, ReasonId = 1 }),
                    "+", "IContractService", "CreateAsync", Json(Lease(other, spaces[3], 120, 22, -5, 1800, (int)leased[6]["Id"]))));
            }

            private static DateTime Date(int days)
            {
                // Constructing from ticks gives Kind Unspecified instead of Utc, so Json.NET
                // writes the date without a UTC marker.
                return new DateTime(DateTime.UtcNow.Date.AddDays(days).Ticks);
            }
        }
    }
}
