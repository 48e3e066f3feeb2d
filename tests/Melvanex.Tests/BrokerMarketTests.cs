/*
 * Integration tests that drive the brokers, markets, landlords and localised lookups through the
 * example's service calls and check the JSON results, the text of reported exceptions and the log
 * lines. Each check uses Run with a user, a password, a service interface name, a method and JSON
 * or plain-text arguments, and then reads the result with Result or reads Output and Log. Calls
 * can be chained with "+" inside one Run, and Results then gives one entry per call in order.
 * Broker logos are also checked directly against development storage through CloudBlockBlob. Names
 * get a GUID suffix so repeated runs never collide with data that earlier runs left behind.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json.Linq;
using Xunit;
using static Melvanex.Tests.Support;

namespace Melvanex.Tests
{
    /// <summary>
    /// Brokers, markets, landlords, the localised lookups and their cache, through the example.
    /// </summary>
    public class BrokerMarketTests
    {
        /// <summary>
        /// Image payload sent as ImageData with ContentType image/png in the logo calls; the test
        /// only checks that a blob exists for it, never its content.
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";

        [Fact]
        public void BrokerIsCreatedWithItsLogoInTheImageContainerUpdatedAndListed()
        {
            // The "N" format gives 32 hex digits with no hyphens, so the name is unique for each
            // run and the duplicate-name check below fails only on this test's own broker.
            var name = "Broker " + Guid.NewGuid().ToString("N");
            var created = Result(Run(Admin, AdminPassword, "IBrokerService", "CreateAsync", Json(new { Name = name, Currency = "CHF", PaymentPeriodType = 1, Location = new { City = "Basel" }, Image = new { ContentType = "image/png", ImageData = Png } })));
            var id = (int)created["Id"];
            // The blob is read straight from the returned URL with the development storage
            // credentials, so its existence is checked against storage itself rather than through
            // the service.
            var logo = new CloudBlockBlob(new Uri((string)created["LogoImageUrl"]), CloudStorageAccount.DevelopmentStorageAccount.Credentials);

            Assert.Equal("CHF", (string)created["Currency"]);
            Assert.Contains("/asset-images/", logo.Uri.AbsolutePath);
            Assert.True(logo.Exists());
            // Same name with another currency is still rejected; a failing call yields no result,
            // so the exception name is looked for in Output.
            Assert.Contains("AlreadyExistsException", Run(Admin, AdminPassword, "IBrokerService", "CreateAsync", Json(new { Name = name, Currency = "EUR" })).Output);

            var updated = Result(Run(Admin, AdminPassword, "IBrokerService", "UpdateAsync", Json(new { Id = id, Name = name + " AG", Currency = "EUR", State = "Active", PaymentPeriodType = 2 })));
            Assert.Equal("EUR", (string)updated["Currency"]);
            // The listing is matched on the new name and currency, which proves the update reached
            // what GetAllAsync returns and not only the result of UpdateAsync.
            Assert.Contains(Result(Run(Admin, AdminPassword, "IBrokerService", "GetAllAsync")), b => (string)b["Name"] == name + " AG" && (string)b["Currency"] == "EUR");

            Result(Run(Admin, AdminPassword, "IBrokerService", "ResetImage", id.ToString()));
            // The same blob object from creation is checked again, so ResetImage must have deleted
            // the stored logo and not just cleared the URL.
            Assert.False(logo.Exists());
            // Requires LogoImageUrl to be present with a JSON null; if the property were missing,
            // the indexer would give null and reading Type would throw.
            Assert.Equal(JTokenType.Null, Result(Run(Admin, AdminPassword, "IBrokerService", "GetAsync", id.ToString()))["LogoImageUrl"].Type);

            Result(Run(Admin, AdminPassword, "IBrokerService", "SetImage", id.ToString(), Json(new { ContentType = "image/png", ImageData = Png })));
            // The URL is read afresh through GetAsync instead of reusing logo, so the check holds
            // whatever blob name SetImage chooses.
            Assert.True(new CloudBlockBlob(new Uri((string)Result(Run(Admin, AdminPassword, "IBrokerService", "GetAsync", id.ToString()))["LogoImageUrl"]), CloudStorageAccount.DevelopmentStorageAccount.Credentials).Exists());
            // int.MaxValue serves as an id that no created broker has.
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IBrokerService", "GetAsync", int.MaxValue.ToString()).Output);
        }

        [Fact]
        public void MarketNamesAreUniqueAndMarketsAreSearchedUpdatedAndDeleted()
        {
            var name = "Market " + Guid.NewGuid().ToString("N");
            var id = (int)Result(Run(Admin, AdminPassword, "IMarketService", "CreateAsync", Json(new { Name = name })))["Id"];
            // The second name extends the first, so a search by the first name matches both
            // markets.
            var other = (int)Result(Run(Admin, AdminPassword, "IMarketService", "CreateAsync", Json(new { Name = name + " Nord" })))["Id"];

            Assert.Contains("AlreadyExistsException", Run(Admin, AdminPassword, "IMarketService", "CreateAsync", Json(new { Name = name })).Output);
            // Renaming onto a name that another market holds is rejected just as creating it is.
            Assert.Contains("AlreadyExistsException", Run(Admin, AdminPassword, "IMarketService", "UpdateAsync", Json(new { Id = other, Name = name })).Output);
            Assert.Equal(name + " Süd", (string)Result(Run(Admin, AdminPassword, "IMarketService", "UpdateAsync", Json(new { Id = id, Name = name + " Süd" })))["Name"]);
            // With null as the second argument both markets come back, other first, which matches
            // the name order after the rename ("… Nord" before "… Süd").
            Assert.Equal(new[] { other, id }, Result(Run(Admin, AdminPassword, "IMarketService", "Search", Json(name), "null")).Select(m => (int)m["Id"]));
            // Passing 1 as the second argument narrows the same search to exactly one market.
            Assert.Single(Result(Run(Admin, AdminPassword, "IMarketService", "Search", Json(name), "1")));
            Assert.Equal(name + " Nord", (string)Result(Run(Admin, AdminPassword, "IMarketService", "GetAsync", other.ToString()))["Name"]);

            Result(Run(Admin, AdminPassword, "IMarketService", "DeleteAsync", other.ToString()));
            // After the delete, a direct read fails and the list below no longer holds the id.
            Assert.Contains("NotFoundException", Run(Admin, AdminPassword, "IMarketService", "GetAsync", other.ToString()).Output);
            Assert.DoesNotContain(Result(Run(Admin, AdminPassword, "IMarketService", "GetAllAsync")), m => (int)m["Id"] == other);
        }

        [Fact]
        public void LandlordsAreUniquePerBrokerAndScopedToTheCallersBroker()
        {
            var manager = NewEmail();
            // The third and fourth arguments line up with RoleId and BrokerId (compare the locale
            // test, which creates with 2, 1 and updates with RoleId 2, BrokerId 1), so this user
            // belongs to broker 1.
            CreateConfirmedUser(manager, "Secret#123", 3, 1);
            var name = "Landlord " + Guid.NewGuid().ToString("N");
            // A second broker lets the same landlord name be used under two brokers.
            var broker = (int)Result(Run(Admin, AdminPassword, "IBrokerService", "CreateAsync", Json(new { Name = name, Currency = "EUR" })))["Id"];

            // Admin without a BrokerId is refused, since there is no caller's broker to fall back
            // on.
            Assert.Contains("BadRequestException", Run(Admin, AdminPassword, "ILandlordService", "CreateAsync", Json(new { Name = name, IndustryId = 1 })).Output);
            // The manager gives no BrokerId and the landlord lands in broker 1; the next line
            // proves it by hitting the duplicate there.
            Assert.Equal(name, (string)Result(Run(manager, "Secret#123", "ILandlordService", "CreateAsync", Json(new { Name = name, IndustryId = 1 })))["Name"]);
            Assert.Contains("AlreadyExistsException", Run(Admin, AdminPassword, "ILandlordService", "CreateAsync", Json(new { Name = name, IndustryId = 1, BrokerId = 1 })).Output);
            // The identical name under the new broker is accepted, so uniqueness holds per broker
            // and not globally.
            Result(Run(Admin, AdminPassword, "ILandlordService", "CreateAsync", Json(new { Name = name, IndustryId = 1, BrokerId = broker })));
            // A manager naming a broker other than their own is refused with a security error, not
            // a bad request.
            Assert.Contains("AppSecurityException", Run(manager, "Secret#123", "ILandlordService", "CreateAsync", Json(new { Name = name + "2", IndustryId = 1, BrokerId = broker })).Output);

            Assert.Single(Result(Run(Admin, AdminPassword, "ILandlordService", "GetAllAsync", broker.ToString())));
            Assert.Contains(Result(Run(manager, "Secret#123", "ILandlordService", "GetAllAsync")), l => (string)l["Name"] == name);
            // Listing by explicit broker id is only refused to the manager for a foreign broker;
            // without an argument their own broker is listed.
            Assert.Contains("AppSecurityException", Run(manager, "Secret#123", "ILandlordService", "GetAllAsync", broker.ToString()).Output);
            // Creating a market is closed to this role even with a fresh name.
            Assert.Contains("AppSecurityException", Run(manager, "Secret#123", "IMarketService", "CreateAsync", Json(new { Name = name })).Output);
        }

        [Fact]
        public void LookupsAreInTheCallersLocale()
        {
            var german = NewEmail();
            var id = CreateConfirmedUser(german, "Secret#123", 2, 1);
            // Moving the user to LocaleId 2 is what makes their lookups below come back in German;
            // the other fields repeat the created values.
            Run(Admin, AdminPassword, "IUserService", "UpdateUserAsync", Json(new { Id = id, Email = german, DisplayName = "Deutsch", RoleId = 2, BrokerId = 1, LocaleId = 2, State = "Active" }));
            // Eight lookup calls chained with "+", none with arguments, so the language of each
            // result can only come from the calling user.
            var lookups = new[] { "IDealStageService", "GetLocalizedDealStages", "+", "IDealTypeService", "GetLocalizedDealTypes", "+", "IDealDeadReasonService", "GetLocalizedDealDeadStageReasons",
                "+", "IDealDeadOutcomeService", "GetLocalizedDealDeadStageOutcomes", "+", "ISpaceTypeService", "GetLocalizedSpaceTypesAsync", "+", "IIndustryService", "GetIndustryLocalizations",
                "+", "IRenewalStrategyService", "GetLocalizedRenewalStrategies", "+", "IMasterContractService", "GetAttachmentTypeLocalizations" };

            // The credentials are put in front of the chain, so both users run the identical list
            // of calls.
            var english = Run(new[] { Admin, AdminPassword }.Concat(lookups).ToArray()).Output;
            var deutsch = Run(new[] { german, "Secret#123" }.Concat(lookups).ToArray()).Output;

            // Where keeps the expected strings found in the output in their order; equality with
            // the full list means every one appears. If "Office" were missing, seven would remain
            // and the assertion would fail.
            Assert.Equal(new[] { "Inquiry", "New letting", "Location", "Took competing space", "Office", "Finance and insurance", "None", "Contract" }.Where(english.Contains), new[] { "Inquiry", "New letting", "Location", "Took competing space", "Office", "Finance and insurance", "None", "Contract" });
            Assert.Equal(new[] { "Anfrage", "Neuvermietung", "Lage", "Konkurrenzfläche angemietet", "Büro", "Finanzen und Versicherungen", "Keine", "Vertrag" }.Where(deutsch.Contains), new[] { "Anfrage", "Neuvermietung", "Lage", "Konkurrenzfläche angemietet", "Büro", "Finanzen und Versicherungen", "Keine", "Vertrag" });
            // Guards against a mixed result where the German output still carries English text.
            Assert.DoesNotContain("Inquiry", deutsch);
            // The admin, whose lookups above are English, gets a German stage name here, so these
            // single-item calls take the language from an argument. The chain goes on past a
            // failing call, so one output holds both the name and a NotFoundException.
            var stage = Run(Admin, AdminPassword, "IDealStageService", "GetLocalizedDealStage", "2", "1", "+", "IDealStageService", "GetLocalizedDealStage", "2", "2", "+", "IDealStageService", "GetLocalizedDealStage", "2", "9").Output;
            Assert.Contains("Besichtigung", stage);
            Assert.Contains("NotFoundException", stage);
            // As with the deal stage, an explicit argument pair picks both the item and its
            // language for a caller whose own lookups are English.
            Assert.Equal("Lager", (string)Result(Run(Admin, AdminPassword, "ISpaceTypeService", "GetLocalizedSpaceTypeAsync", "3", "2"))["Text"]);
            Assert.Equal("Grundriss", (string)Result(Run(german, "Secret#123", "IMasterContractService", "GetAttachmentTypeLocalization", "2", "2"))["Value"]);
        }

        [Fact]
        public void SecondReadComesFromTheCacheUntilAWriteClearsItsRegion()
        {
            var name = "Cached " + Guid.NewGuid().ToString("N");
            // Read, read again, create, read: the create sits between the second and the last
            // read, so the cache has to be cleared by the write.
            var run = Run(Admin, AdminPassword, "IMarketService", "GetAllAsync", "+", "IMarketService", "GetAllAsync", "+", "IMarketService", "CreateAsync", Json(new { Name = name }), "+", "IMarketService", "GetAllAsync");
            var results = Results(run);

            // Four GetAllAsync calls but only two log lines: the first read and the one after the
            // create reach the service, while the second read is answered from the cache.
            Assert.Equal(2, Regex.Matches(run.Log, "MarketService: Getting all markets async").Count);
            // The second read comes before the create and must not hold the new market.
            Assert.DoesNotContain(results[1], m => (string)m["Name"] == name);
            // The read after the create holds the new market, so the write cleared the cached
            // list.
            Assert.Contains(results[3], m => (string)m["Name"] == name);
            // Two identical industry lookups log once, so these localisations are cached as well.
            Assert.Equal(1, Regex.Matches(Run(Admin, AdminPassword, "IIndustryService", "GetIndustryLocalizations", "+", "IIndustryService", "GetIndustryLocalizations").Log, "IndustryService: Getting all localized industries").Count);
        }
    }
}
