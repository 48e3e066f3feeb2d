/*
 * Builds the current user's settings from their broker. When the user context has a broker id and
 * the broker service finds that broker, its currency and payment period type are copied into a new
 * UserSettingsDTO. Otherwise the DTO is returned with those fields left at their defaults, so
 * users without a broker get a result rather than an error.
 */
using System;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.RolloverAgg;
using Melvanex.Application.DTO.SettingsAgg;
using Melvanex.Application.Services.Broker;
using Melvanex.Application.TypeAdapter;
using Melvanex.Domain.Aggregates.BrokerAgg;
using Melvanex.Domain.Aggregates.MarketAgg;
using Melvanex.Domain.Aggregates.RolloverAgg;
using Melvanex.Domain.Events;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;
using Melvanex.DataAccess.Repositories.SpecialSymbolAgg;

namespace Melvanex.Application.Services.Settings {
    public class SettingsService : ISettingsService {
        /// <summary>
        /// One logger instance is shared by all SettingsService objects.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly IUserContext<int> _userContext;
        private readonly IBrokerService _brokerService;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        
        public SettingsService(ISpecialSymbolRepository specialSymbolRepository, ITypeAdapter typeAdapter, IUserContext<int> userContext, IBrokerService brokerService, IEventBus eventBus) {
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
            _brokerService = brokerService;
            _userContext = userContext;
        }

        
        public async Task<UserSettingsDTO> GetSettingsAsync() {
            Logger.Debug($"SettingsService: Getting user settings");
            var settings = new UserSettingsDTO();

            if (_userContext.BrokerId.HasValue) {
                // The broker lookup is the only awaited call; a null from it is handled the same
                // way as a missing broker id.
                var broker = await _brokerService.GetAsync(_userContext.BrokerId.Value);
                if (broker != null) {
                    settings.Currency = broker.Currency;
                    settings.PaymentPeriodType = broker.PaymentPeriodType;
                }
            }
            return settings;
        }
    }
}
