/*
 * Looks up travel packages in a cache by text search, by id, or by road distance to a customer
 * contact. Each raw record becomes a package that carries the shared currency type, with prices
 * shown only when the connected user may manage invoices. GetByDistance chains several lookups:
 * packages that have a distance, the travel starting-point address, its geocoded location, the
 * contact's location, a Mapbox distance matrix between the two points, and finally the closest
 * package whose distance covers the trip. Any failing step yields an empty Left.
 */
using Velvivio.Model.Mapbox.Matrix;
using Velvivio.Model.Travel;
using Velvivio.Model.Travel.Raw;
using Velvivio.Resource;
using Velvivio.Service.Geocoding;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Travel;
using Velvivio.DataSource.Mapbox;
using Velvivio.Model.Geocoding;
using Velvivio.Model.Global;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Diacritics.Extensions;
using Velvivio.Model.Travel.StartingPoint;

namespace Velvivio.Service.Travel
{
    public class TravelPackageService : ITravelPackageService
    {
        private readonly User.IUserService _userService;
        private readonly ITravelOptionsService _travelOptionsService;
        private readonly Geocoding.IGeocodingService _geocodingService;
        private readonly Velvivio.DataSource.Cache.Travel.ITravelPackageCache _travelPackageCache;
        private readonly IMatrixRequest _matrixRequest;

        public TravelPackageService(
            User.IUserService userService,
            ITravelOptionsService travelOptionsService,
            Geocoding.IGeocodingService geocodingService,
            Velvivio.DataSource.Cache.Travel.ITravelPackageCache travelPackageCache,
            IMatrixRequest matrixRequest)
        {
            _userService = userService;
            _travelOptionsService = travelOptionsService;
            _geocodingService = geocodingService;
            _travelPackageCache = travelPackageCache;
            _matrixRequest = matrixRequest;
        }

        public async Task<Tuple<string, IEnumerable<ITravelPackage>>> Search(string search, CancellationTokenSource cancellationTokenSource)
        {
            // The price permission is resolved once per call and captured by the builder lambda
            // for every record it converts.
            var canShowPrice = await CanShowPrice().ConfigureAwait(false);

            // InternalSearch filters the raw records, and the results are ordered by description.
            return await _travelPackageCache
                .Select(search, x => InternalSearch(x, search), x => x.Description, x => BuildTravelPackage(x, canShowPrice), cancellationTokenSource)
                .ConfigureAwait(false);
        }

        public async Task<IEither<string, ITravelPackage>> Get(Guid id)
        {
            var canShowPrice = await CanShowPrice().ConfigureAwait(false);

            var travelPackage = await _travelPackageCache.Get(id, x => BuildTravelPackage(x, canShowPrice)).ConfigureAwait(false);
            if (travelPackage == null)
            {
                return Either.Left<string, ITravelPackage>(AppResources.UnableGetTravelPackage);
            }

            return Either.Right<string, ITravelPackage>(travelPackage);
        }

        public async Task<IRight<ITravelPackage>> GetByDistance(Model.Customer.IContact contact)
        {
            var canShowPrice = await CanShowPrice().ConfigureAwait(false);
            // An empty search text plus the HasValue filter keeps only packages that have a
            // distance, ordered by that distance. Every package passed on therefore holds a
            // distance value.
            var travelPackages = await _travelPackageCache.Select(
                    string.Empty,
                    x => x.Distance.HasValue, 
                    x => x.Distance.Value,
                    x => BuildTravelPackage(x, canShowPrice),
                    new CancellationTokenSource()).ConfigureAwait(false);
            if (travelPackages.Item2 == null
                || !travelPackages.Item2.Any())
            {
                return Either.Left<ITravelPackage>();
            }

            var addressResult = await _travelOptionsService.GetAddressOfStartingPoint().ConfigureAwait(false);
            if (addressResult.IsLeft)
            {
                return Either.Left<ITravelPackage>();
            }

            var fromLocation = await _geocodingService.GetLocation(addressResult.R).ConfigureAwait(false);
            if (fromLocation.IsEmpty)
            {
                return Either.Left<ITravelPackage>();
            }

            var toLocation = await GetLocationFromContact(contact).ConfigureAwait(false);
            if (toLocation.IsLeft)
            {
                return Either.Left<ITravelPackage>();
            }

            // The starting point is sent first and the contact second; ExtractDistanceFromMatrix
            // reads the entry for that pair.
            var matrixResponse = await _matrixRequest.DistanceMatrix(fromLocation.Location, toLocation.R).ConfigureAwait(false);
            if (matrixResponse.IsLeft)
            {
                return Either.Left<ITravelPackage>();
            }

            var distance = ExtractDistanceFromMatrix(matrixResponse.R);
            if (distance.IsLeft)
            {
                return Either.Left<ITravelPackage>();
            }

            var travelPackage = GetFirstIncludedInMaxDistance(travelPackages.Item2, distance.R);
            if (travelPackage == null)
            {
                return Either.Left<ITravelPackage>();
            }

            return Either.Right<ITravelPackage>(travelPackage);
        }

        private async Task<bool> CanShowPrice()
        {
            var getUserResult = await _userService.GetConnectedUser().ConfigureAwait(false);

            // A failed user lookup counts as no permission, so prices stay hidden.
            return getUserResult.IsRight && getUserResult.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInvoices);
        }

        private static bool InternalSearch(TravelPackageRaw laborPrice, string search)
        {
            // The search text is trimmed, stripped of accents and lowercased, so " Zoné " becomes
            // "zone". An empty result matches every record. Otherwise a record matches when its
            // cleaned external reference starts with the text or its cleaned description contains
            // it, both ignoring case.
            var search2 = search.TryTrim().RemoveDiacritics().ToLower();

            return search2.IsNullOrEmpty()
                   || laborPrice.ExternalReferenceCleaned.TryStartsWith(search2, StringComparison.OrdinalIgnoreCase)
                   || laborPrice.DescriptionCleaned.TryContains(search2, StringComparison.OrdinalIgnoreCase);
        }

        private ITravelPackage BuildTravelPackage(TravelPackageRaw travelPackage, bool canShowPrice)
        {
            // Guid.Parse throws on an id that is not a GUID. The VAT and price strings go through
            // ConvertToFloat, and the currency is read from Context.Instance each time a package
            // is built.
            var id = Guid.Parse(travelPackage.Id);
            var reference = travelPackage.Description;
            var vat = travelPackage.Vat.ConvertToFloat();
            var price = travelPackage.Price.ConvertToFloat();

            return new TravelPackage(id, reference, travelPackage.Distance, Context.Instance.CurrencyType, vat, price, canShowPrice);
        }

        private async Task<IRight<ILocation>> GetLocationFromContact(Model.Customer.IContact contact)
        {
            // A location already stored on the contact is used as is; only when there is none is
            // the contact's address geocoded.
            if (contact.Location != null)
            {
                return Either.Right(contact.Location);
            }

            var locationResult = await _geocodingService.GetLocation(contact.Address).ConfigureAwait(false);
            if (locationResult.IsEmpty)
            {
                return Either.Left<ILocation>();
            }

            return Either.Right(locationResult.Location);
        }

        private IRight<double> ExtractDistanceFromMatrix(MatrixResponse matrixResponse)
        {
            if (matrixResponse.Distances == null
                || !matrixResponse.Distances.Any())
            {
                return Either.Left<double>();
            }

            // Row 0 is the starting point, and its entry at index 1 is the distance to the
            // contact. The matrix gives that distance in metres, so it is divided by 1000 to get
            // kilometres: 12345 becomes 12.345. A row with fewer than two entries gives no usable
            // distance.
            if (matrixResponse.Distances[0].Count < 2)
            {
                return Either.Left<double>();
            }

            return Either.Right(matrixResponse.Distances[0][1] / 1000d);
        }

        private ITravelPackage GetFirstIncludedInMaxDistance(IEnumerable<ITravelPackage> travelPackages, double distanceInKm)
        {
            // A package fits when its distance is at least the trip distance, and the smallest
            // fitting one wins. For a 12.3 km trip with packages of 10, 20 and 30 km, the 20 km
            // package is returned. A trip longer than every package gives null.
            return travelPackages
                .Where(tp => distanceInKm <= tp.Distance.Value)
                .OrderBy(tp => tp.Distance.Value)
                .FirstOrDefault();
        }
    }
}
