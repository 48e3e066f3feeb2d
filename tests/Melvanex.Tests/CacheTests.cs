/*
 * Builds the cache and the event bus by hand and checks that publishing an event clears only the
 * cache regions keyed by that event, while Add leaves an existing entry in place.
 */
using Melvanex.Application.ChangeTracker;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Domain.Events.Asset;
using Melvanex.Domain.Events.User;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Messaging.Base;
using Xunit;

namespace Melvanex.Tests
{
    /// <summary>
    /// The cache and the event bus as the example wires them: CacheService clears the regions an
    /// event touches.
    /// </summary>
    public class CacheTests
    {
        [Fact]
        public void PublishedEventsClearTheirRegionsAndAddKeepsTheFirstEntry()
        {
            var cache = new AppCacheProvider();
            var bus = new EventBus(new CacheService(cache), new ChangeTrackingService());
            var users = new UsersRegionKey().RegionKey;
            var asset = new AssetRegionKey(7).RegionKey;
            cache.Add("all", "first", users);
            // A second Add under the same key and region leaves "first" in place, as the reads
            // below show.
            cache.Add("all", "second", users);
            cache.Add("one", "asset", asset);
            cache.Add("other", "asset", new AssetRegionKey(8).RegionKey);
            // AddOrUpdate with a null value yields null on the next read.
            cache.AddOrUpdate("nothing", users, (object)null, old => old);

            Assert.Equal("first", cache.Get<string>("all", users));
            // The non-generic IAppCache view returns the same entry as the typed Get.
            Assert.Equal("first", ((IAppCache<object>)cache).Get("all", users));
            Assert.Null(cache.Get<string>("nothing", users));

            bus.Publish(new UserChangedEvent(1));
            // An event wrapped in an Envelope clears its region just as a bare event does.
            bus.Publish(Envelope.Create<IEvent>(new AssetChangedEvent(7)));

            Assert.Null(cache.Get<string>("all", users));
            Assert.Null(cache.Get<string>("one", asset));
            // The entry under asset 8's region survives, so clearing is limited to the region of
            // asset 7.
            Assert.Equal("asset", cache.Get<string>("other", new AssetRegionKey(8).RegionKey));
        }
    }
}
