/*
 * Keeps the local customer cache in step with a paged server request. UpdateCache walks all pages
 * through the recursive InternalUpdateCache, inserts the combined raw customers, and hands the
 * latest updated date to UpdateMetadataCache only if no page failed. Entries are converted to raw
 * form per page inside the recursion rather than at insert time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Customer;
using Velvivio.DataSource.Customer;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Customer
{
    public class CustomerCacheService : CacheServiceBase<Model.Customer.Raw.CustomerInfoMetadataRaw>,
        ICustomerCacheService
    {
        private readonly ICustomerRequest _customerRequest;
        private readonly ICustomerCache _customerCache;

        public CustomerCacheService(ICustomerRequest customerRequest,
            ICustomerCache customerCache,
            ISettingsService settingsService)
            : base(customerCache, settingsService)
        {
            _customerRequest = customerRequest;
            _customerCache = customerCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (isSuccess, latestUpdatedDate, customers) = await InternalUpdateCache(serverUri, 1, fromDate);

            await _customerCache.Insert(customers);

            if (isSuccess)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return isSuccess;
        }

        private async Task<Tuple<bool, string, IEnumerable<Model.Customer.Raw.CustomerInfoRaw>>>
            InternalUpdateCache(Uri serverUri,
                int page,
                DateTime fromDate)
        {
            var result = await _customerRequest.Get(serverUri, page, fromDate);

            if (result.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<Model.Customer.Raw.CustomerInfoRaw>());
            }

            var data = result.R;
            // Select is deferred, so ToRaw runs when the combined sequence is enumerated, not when
            // the page arrives.
            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.Select(c => c.ToRaw()));

            if (page < data.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);

                // Success needs both this page and every later one. The date comes from the
                // deepest page reached, and it is the empty string if that page failed.
                return Tuple.Create(dataNext.Item1 && dataTmp.Item1,
                    dataNext.Item2, dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}
