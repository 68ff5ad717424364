/*
 * Supplies the travel options, a starting-point kind plus an address, from a cache that converts
 * raw records with BuildOptions. A failed lookup is reported as a Left holding a localized
 * message. GetAddressOfStartingPoint builds on Get to choose the address a trip starts from:
 * either the company address from the general settings, or the address stored in the options.
 */
using Velvivio.Model.Travel;
using Velvivio.Model.Travel.Raw;
using Velvivio.Model.Travel.StartingPoint;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Model.Global;
using Velvivio.Model.Raw;
using System;
using System.Threading.Tasks;
using Velvivio.Service.Settings;
using Velvivio.DataSource.Cache.Travel;
using Newtonsoft.Json;

namespace Velvivio.Service.Travel
{
    public class TravelOptionsService : ITravelOptionsService
    {
        private readonly Settings.ISettingsService _settingsService;
        private readonly Velvivio.DataSource.Cache.Travel.ITravelOptionsCache _travelOptionsCache;

        public TravelOptionsService(
            Settings.ISettingsService settingsService,
            Velvivio.DataSource.Cache.Travel.ITravelOptionsCache travelOptionsCache)
        {
            _settingsService = settingsService;
            _travelOptionsCache = travelOptionsCache;
        }

        public async Task<IEither<string, ITravelOptions>> Get()
        {
            // The cache is given BuildOptions to convert the raw record; a null result is the only
            // failure this method checks for.
            var travelOptions = await _travelOptionsCache.Get(BuildOptions).ConfigureAwait(false);
            if (travelOptions == null)
            {
                return Either.Left<string, ITravelOptions>(AppResources.UnableGetTravelOptions);
            }

            return Either.Right<string, ITravelOptions>(travelOptions);
        }

        public async Task<IRight<IAddress>> GetAddressOfStartingPoint()
        {
            var getTravelOptionsResult = await Get().ConfigureAwait(false);
            if (getTravelOptionsResult.IsLeft)
            {
                return Either.Left<IAddress>();
            }

            // FromCompany needs a second lookup in the general settings, while FromDefinedPlace
            // uses the options' own address. Any other value, and every failed lookup, gives an
            // empty Left.
            switch (getTravelOptionsResult.R.StartingPoint)
            {
                case StartingPointEnum.FromCompany:
                    var getGeneralSettingsResult  = await _settingsService.GetGeneral().ConfigureAwait(false);
                    if (getGeneralSettingsResult.IsLeft)
                    {
                        return Either.Left<IAddress>();
                    }
                    return Either.Right(getGeneralSettingsResult.R.Address);
                case StartingPointEnum.FromDefinedPlace:
                    return Either.Right(getTravelOptionsResult.R.Address);
                default:
                    return Either.Left<IAddress>();
            }
        }

        private static ITravelOptions BuildOptions(TravelOptionsDetailsRaw travelOptions)
        {
            var startingPoint = StartingPointHelper.ToEnum(travelOptions.StartingPoint);
            // The raw address is stored as a JSON string, so it is deserialized into AddressRaw
            // before being turned into the model address.
            var address = Address.FromRaw(JsonConvert.DeserializeObject<AddressRaw>(travelOptions.Address));

            return new TravelOptions(startingPoint, address);
        }
    }
}
