/*
 * Reads service deliveries from a cache and turns raw records into models carrying description,
 * VAT, price and currency. Before reading, both Get and Search work out whether the connected user
 * holds the ViewInvoices action and pass that flag into every model built. Search hands filtering,
 * ordering by Description and cancellation to the cache. It supplies a predicate that matches an
 * accent-stripped, lower-cased query against the start of the external reference or anywhere in
 * the description.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.ServiceDelivery;
using Velvivio.Model.ServiceDelivery;
using Velvivio.Model.ServiceDelivery.Raw;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Diacritics.Extensions;
using System.Linq;
using Xamarin.Forms;

namespace Velvivio.Service.ServiceDelivery
{
    public class ServiceDeliveryService : IServiceDeliveryService
    {
        private readonly IUserService _userService;
        private readonly IServiceDeliveryCache _serviceDeliveryCache;

        public ServiceDeliveryService(IUserService userService, IServiceDeliveryCache serviceDeliveryCache)
        {
            _userService = userService;
            _serviceDeliveryCache = serviceDeliveryCache;
        }

        public async Task<IEither<string, IServiceDelivery>> Get(Guid id)
        {
            IServiceDelivery serviceDelivery;
            // The flag is computed once before the cache read, so the builder lambda captures a
            // plain bool instead of awaiting for each record.
            bool canShowPrice = await CanShowPrice().ConfigureAwait(false);

            serviceDelivery = await _serviceDeliveryCache.Get(id, x => BuildServiceDelivery(x, canShowPrice)).ConfigureAwait(false);
            // A null from the cache becomes Left with the localized message.
            if (serviceDelivery == null)
            {
                return Either.Left<string, IServiceDelivery>(AppResources.UnableGetServiceDelivery);
            }

            return Either.Right<string, IServiceDelivery>(serviceDelivery);
        }

        public async Task<Tuple<string, IEnumerable<IServiceDelivery>>> Search(string search, CancellationTokenSource cancellationTokenSource)
        {
            bool canShowPrice = await CanShowPrice().ConfigureAwait(false);
            
            return await _serviceDeliveryCache.Select(
                    search,
                    x => InternalSearch(x, search),
                    (x => x.Description),
                    x => BuildServiceDelivery(x, canShowPrice),
                    cancellationTokenSource)
                .ConfigureAwait(false);
        }

        private async Task<bool> CanShowPrice()
        {
            IEither<string, Velvivio.Model.User.IUser> connectedUser = await _userService.GetConnectedUser().ConfigureAwait(false);
            // If the connected-user lookup returns Left, prices are hidden instead of an error
            // being raised.
            return connectedUser.IsRight && connectedUser.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ViewInvoices);
        }

        private static bool InternalSearch(ServiceDeliveryRaw serviceDelivery, string search)
        {
            // For example, a query of " Élagage " becomes "elagage". A query that ends up empty
            // matches every record.
            string cleanedSearch = search.TryTrim().RemoveDiacritics().ToLower();

            // The reference must start with the query, while the description may contain it
            // anywhere. Both comparisons are ordinal and ignore case.
            return cleanedSearch.IsNullOrEmpty()
                   || serviceDelivery.ExternalReferenceCleaned.TryStartsWith(cleanedSearch, StringComparison.OrdinalIgnoreCase)
                   || serviceDelivery.DescriptionCleaned.TryContains(cleanedSearch, StringComparison.OrdinalIgnoreCase);
        }

        private IServiceDelivery BuildServiceDelivery(ServiceDeliveryRaw serviceDelivery, bool canShowPrice)
        {
            // Guid.Parse throws FormatException on a malformed Id.
            Guid id = Guid.Parse(serviceDelivery.Id);
            string description = serviceDelivery.Description;
            float vat = serviceDelivery.Vat.ConvertToFloat();
            float price = serviceDelivery.Price.ConvertToFloat();
            // The currency comes from the shared Context instance, not from the raw record.
            return new ServiceDeliveryModel(id, description, Context.Instance.CurrencyType, vat, price, canShowPrice);
        }
    }
}
