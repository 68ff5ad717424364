/*
 * Serves labor price entries from a cache, shaped for the connected user. Each public method first
 * resolves the connected user once. From that user it derives a default labor price id and whether
 * prices may be shown. It then hands the cache a builder that turns each raw entry into a
 * LaborPriceModel using those two values. Search also gives the cache a text filter and the
 * Description selector. GetAll maps every cached entry, and Get maps one entry by id and turns a
 * missing one into an error message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Diacritics.Extensions;
using Velvivio.DataSource.Cache.LaborPrice;
using Velvivio.Model.LaborPrice;
using Velvivio.Model.LaborPrice.Raw;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Service.LaborPrice
{
    public class LaborPriceService : ILaborPriceService
    {
        private readonly IUserService _userService;
        private readonly ILaborPriceCache _laborPriceCache;

        public LaborPriceService(IUserService userService, ILaborPriceCache laborPriceCache)
        {
            _userService = userService;
            _laborPriceCache = laborPriceCache;
        }

        public async Task<Tuple<string, IEnumerable<ILaborPrice>>> Search(string search,
                                                                           CancellationTokenSource cancellationTokenSource)
        {
            // The user is resolved before the cache query, so the lambdas below capture values
            // that are already computed.
            var connectedUser = await _userService.GetConnectedUser().ConfigureAwait(false);

            var defaultLaborPriceIdForConnectedUser = GetDefaultLaborPriceIdForConnectedUser(connectedUser);
            var canShowPrice = CanShowPrice(connectedUser);

            return await _laborPriceCache.Select(search,
                                                 x => InternalSearch(x, search),
                                                 x => x.Description,
                                                 x => BuildLaborPrice(x, defaultLaborPriceIdForConnectedUser, canShowPrice),
                                                 cancellationTokenSource)
                                         .ConfigureAwait(false);
        }

        public async Task<IEnumerable<ILaborPrice>> GetAll()
        {
            var connectedUser = await _userService.GetConnectedUser().ConfigureAwait(false);

            var defaultLaborPriceIdForConnectedUser = GetDefaultLaborPriceIdForConnectedUser(connectedUser);
            var canShowPrice = CanShowPrice(connectedUser);

            return await _laborPriceCache.Select(x => BuildLaborPrice(x, defaultLaborPriceIdForConnectedUser, canShowPrice))
                                         .ConfigureAwait(false);
        }

        public async Task<IEither<string, ILaborPrice>> Get(Guid id)
        {
            var connectedUser = await _userService.GetConnectedUser().ConfigureAwait(false);

            var defaultLaborPriceIdForConnectedUser = GetDefaultLaborPriceIdForConnectedUser(connectedUser);
            var canShowPrice = CanShowPrice(connectedUser);

            var laborPrice = await _laborPriceCache.Get(id, x => BuildLaborPrice(x, defaultLaborPriceIdForConnectedUser, canShowPrice))
                                                   .ConfigureAwait(false);


            // A null result from the cache becomes a Left carrying the localized error text.
            return laborPrice == null ? Either.Left<string, ILaborPrice>(AppResources.UnableGetLaborPrice)
                                      : Either.Right<string, ILaborPrice>(laborPrice);
        }

        /// <summary>
        /// Prices are visible only when the user lookup succeeded and the user holds the
        /// ViewInvoices action, so a failed lookup hides them.
        /// </summary>
        private bool CanShowPrice(IEither<string, IUser> connectedUser)
        {
            return connectedUser.IsRight && connectedUser.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ViewInvoices);
        }

        /// <summary>
        /// Returns null when the user lookup failed, which makes BuildLaborPrice fall back to each
        /// entry's own IsDefault flag.
        /// </summary>
        private Guid? GetDefaultLaborPriceIdForConnectedUser(IEither<string, IUser> connectedUser)
        {
            if (connectedUser.IsRight)
            {
                return connectedUser.R.DefaultLaborPriceId;
            }

            return null;
        }

        private static bool InternalSearch(LaborPriceRaw laborPrice, string search)
        {
            // Normalizes the query by trimming, stripping accents and lowercasing, so " Élec "
            // becomes "elec"; the comparisons below are also case-insensitive.
            var searchFormated = search.TryTrim().RemoveDiacritics().ToLower();

            // An empty normalized query matches every entry; otherwise an entry matches when its
            // cleaned external reference starts with the query or its cleaned description contains
            // it anywhere.
            return searchFormated.IsNullOrEmpty() ||
                   laborPrice.ExternalReferenceCleaned.TryStartsWith(searchFormated, StringComparison.OrdinalIgnoreCase) ||
                   laborPrice.DescriptionCleaned.TryContains(searchFormated, StringComparison.OrdinalIgnoreCase);
        }

        private ILaborPrice BuildLaborPrice(LaborPriceRaw laborPrice, Guid? defaultLaborPriceIdForConnectedUser, bool canShowPrice)
        {
            // Guid.Parse throws FormatException when the raw id is not a valid GUID.
            var id = Guid.Parse(laborPrice.Id);
            var description = laborPrice.Description;
            var vat = laborPrice.Vat.ConvertToFloat();
            var price = laborPrice.Price.ConvertToFloat();

            // A user-level default overrides the entry's own flag: with a user default of id A,
            // only entry A is marked default for the user, even if entry B has IsDefault set; with
            // no user default, IsDefault is used as is.
            var isDefaultForUser = defaultLaborPriceIdForConnectedUser.HasValue ? defaultLaborPriceIdForConnectedUser.Value == id
                                                                                : laborPrice.IsDefault;

            // The raw IsDefault is still passed separately, so the model keeps both the global
            // default and the per-user one; the currency comes from the shared Context.
            return new LaborPriceModel(id,
                                       description,
                                       Context.Instance.CurrencyType,
                                       vat,
                                       price,
                                       laborPrice.IsDefault,
                                       isDefaultForUser,
                                       canShowPrice);
        }
    }
}
