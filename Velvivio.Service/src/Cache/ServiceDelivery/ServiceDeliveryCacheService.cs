/*
 * Fetches the service delivery entries changed since a given date from the server, page by page.
 * It refreshes each entry's search fields and inserts all of them into the local cache. The
 * server's latest update time is stored as metadata only when every page was fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.ServiceDelivery;
using Velvivio.DataSource.ServiceDelivery;
using Velvivio.Model.ServiceDelivery.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using MoreLinq.Extensions;

namespace Velvivio.Service.Cache.ServiceDelivery
{
    public class ServiceDeliveryCacheService : CacheServiceBase<ServiceDeliveryMetadataRaw>, IServiceDeliveryCacheService
    {
        private readonly IServiceDeliveryRequest _serviceDeliveryRequest;

        private readonly IServiceDeliveryCache _serviceDeliveryCache;

        public ServiceDeliveryCacheService(IServiceDeliveryRequest serviceDeliveryRequest,
                                           IServiceDeliveryCache serviceDeliveryCache,
                                           ISettingsService settingsService) : base(serviceDeliveryCache, settingsService)
        {
            _serviceDeliveryRequest = serviceDeliveryRequest;
            _serviceDeliveryCache   = serviceDeliveryCache;
        }

        /// <summary>
        /// Entries from pages fetched before a failure are still inserted; only the metadata update
        /// is held back when any page failed.
        /// </summary>
        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);
            result.Item3.ForEach(sd => sd.UpdateSearchFields());
            await _serviceDeliveryCache.Insert(result.Item3);

            if (result.Item1)
            {
                await UpdateMetadataCache(result.Item2);
            }

            return result.Item1;
        }

        /// <summary>
        /// Recurses while page is below TotalPages. With TotalPages 3, page 1 calls page 2, which
        /// calls page 3. Entries are joined in page order, the success flags are ANDed, and the
        /// timestamp comes from page 3. A failed page returns false, no entries and an empty
        /// timestamp, which ends the chain at that page.
        /// </summary>
        private async Task<Tuple<bool, string, IEnumerable<ServiceDeliveryRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var dataAwait = await _serviceDeliveryRequest.Get(serverUri, page, fromDate);
            if (dataAwait.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<ServiceDeliveryRaw>());
            }

            var data = dataAwait.R;
            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());

            if (page < data.TotalPages)
            {
                var contd = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return Tuple.Create(contd.Item1 && dataTmp.Item1, contd.Item2, dataTmp.Item3.Concat(contd.Item3));
            }

            return dataTmp;
        }
    }
}
