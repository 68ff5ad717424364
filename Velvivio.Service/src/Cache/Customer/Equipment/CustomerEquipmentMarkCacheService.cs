/*
 * Keeps the local customer equipment mark cache in step with the server. It pulls every page of
 * changes since a given date through the recursive InternalUpdateCache, inserts all the entries
 * gathered and records the latest updated date in the CacheServiceBase metadata. The metadata is
 * recorded only when every page request succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Customer.Equipment;
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;

namespace Velvivio.Service.Cache.Customer.Equipment
{
    public class CustomerEquipmentMarkCacheService : CacheServiceBase<CustomerEquipmentMarkInfoMetadataRaw>, ICustomerEquipmentMarkCacheService
    {
        private readonly ICustomerEquipmentMarkRequest _equipmentMarkRequest;

        private readonly ICustomerEquipmentMarkCache _equipmentMarkCache;

        public CustomerEquipmentMarkCacheService(ICustomerEquipmentMarkRequest equipmentMarkRequest,
                                                 ICustomerEquipmentMarkCache equipmentMarkCache,
                                                 ISettingsService settingsService)
            : base(equipmentMarkCache, settingsService)
        {
            _equipmentMarkCache = equipmentMarkCache;
            _equipmentMarkRequest = equipmentMarkRequest;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (status, latestUpdatedDate, newData) = await InternalUpdateCache(serverUri, 1, fromDate);
            // Concat is lazy, so the gathered entries are only enumerated when Insert reads them.
            // Entries from pages before a failed page are included.
            await _equipmentMarkCache.Insert(newData);

            if (status)
            {
                // The date stored here comes from the last page fetched, not from the first.
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return status;
        }

        /// <summary>
        /// Each call fetches one page and recurses while page is below that response's TotalPages.
        /// A failed page returns (false, empty string, no entries), and the earlier pages add their
        /// entries in front of it. For example, if page 2 of 2 fails, the result is (false, empty
        /// string, page 1 entries).
        /// </summary>
        private async Task<(bool, string, IEnumerable<CustomerEquipmentMarkInfoRaw>)> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var equipmentMarkRequestAsync = await _equipmentMarkRequest.Get(serverUri, page, fromDate);
            if (equipmentMarkRequestAsync.IsLeft)
            {
                return (false, string.Empty, Enumerable.Empty<CustomerEquipmentMarkInfoRaw>());
            }

            var paginate = equipmentMarkRequestAsync.R;
            var dataTmp = (true, paginate.LatestUpdatedDate, paginate.Entries.AsEnumerable());

            // The depth of recursion equals the number of pages, each a separate awaited request.
            if (page < paginate.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return (dataNext.Item1 && dataTmp.Item1, dataNext.Item2, dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}
