/*
 * Mirrors customer history from a paged server request into the local history cache. UpdateCache
 * runs InternalUpdateCache from page 1. Each call fetches one page and, while more pages remain,
 * awaits the next before returning, so pages are requested one after another. The gathered entries
 * are inserted, and UpdateMetadataCache gets the latest date only when no page failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Customer.History;
using Velvivio.DataSource.Customer.History;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Customer.History
{
    public class CustomerHistoryCacheService : CacheServiceBase<Model.Customer.Raw.CustomerHistoryMetadataRaw>,
        ICustomerHistoryCacheService
    {
        private readonly ICustomerHistoryRequest _customerHistoryRequest;
        private readonly ICustomerHistoryCache _customerHistoryCache;

        public CustomerHistoryCacheService(ICustomerHistoryRequest customerHistoryRequest,
            ICustomerHistoryCache customerHistoryCache,
            ISettingsService settingsService)
            : base(customerHistoryCache, settingsService)
        {
            _customerHistoryRequest = customerHistoryRequest;
            _customerHistoryCache = customerHistoryCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (isSuccess, latestUpdatedDate, customerHistoryList) = await InternalUpdateCache(serverUri, 1, fromDate);

            // Entries from pages fetched before a failing page are still inserted here; only the
            // metadata update below depends on success.
            await _customerHistoryCache.Insert(customerHistoryList);

            if (isSuccess)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return isSuccess;
        }

        private async Task<Tuple<bool, string, IEnumerable<Model.Customer.Raw.CustomerHistoryRaw>>>
            InternalUpdateCache(Uri serverUri,
                int page,
                DateTime fromDate)
        {
            var result = await _customerHistoryRequest.Get(serverUri, page, fromDate);

            if (result.IsLeft)
            {
                // This ends the recursion early, so no later page is requested after a failed one.
                return Tuple.Create(false, string.Empty, Enumerable.Empty<Model.Customer.Raw.CustomerHistoryRaw>());
            }

            var data = result.R;
            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());

            // page starts at 1, so a single-page result makes no further request.
            if (page < data.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);

                return Tuple.Create(dataNext.Item1 && dataTmp.Item1,
                    dataNext.Item2, dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}
