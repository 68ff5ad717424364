/*
 * Synchronizes the local customer equipment cache with a paged server request. UpdateCache gets
 * every page's raw equipment entries from the recursive InternalUpdateCache and inserts them in
 * one call. It updates the stored latest date through UpdateMetadataCache only when the whole
 * chain succeeded, and returns that same success flag to the base service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.DataSource.Customer.Equipment;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Customer.Equipment
{
    public class CustomerEquipmentCacheService : CacheServiceBase<Model.Customer.Raw.CustomerEquipmentInfoMetadataRaw>,
        ICustomerEquipmentCacheService
    {
        private readonly ICustomerEquipmentRequest _equipmentRequest;
        private readonly ICustomerEquipmentCache _equipmentCache;

        public CustomerEquipmentCacheService(ICustomerEquipmentRequest equipmentRequest,
            ICustomerEquipmentCache equipmentCache,
            ISettingsService settingsService)
            : base(equipmentCache, settingsService)
        {
            _equipmentRequest = equipmentRequest;
            _equipmentCache = equipmentCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (isSuccess, latestUpdatedDate, equipments) = await InternalUpdateCache(serverUri, 1, fromDate);

            await _equipmentCache.Insert(equipments);

            if (isSuccess)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return isSuccess;
        }

        private async Task<Tuple<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentInfoRaw>>>
            InternalUpdateCache(Uri serverUri,
                int page,
                DateTime fromDate)
        {
            // fromDate is passed unchanged to each page request, so every page is requested with
            // the same date.
            var result = await _equipmentRequest.Get(serverUri, page, fromDate);

            if (result.IsLeft)
            {
                return Tuple.Create(false,
                    string.Empty,
                    Enumerable.Empty<Model.Customer.Raw.CustomerEquipmentInfoRaw>());
            }

            var data = result.R;
            // Entries are already of the raw type here, so no conversion is needed before Insert.
            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());

            if (page < data.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);

                // Concat keeps page order, placing this page's entries before those of all later
                // pages.
                return Tuple.Create(dataNext.Item1 && dataTmp.Item1,
                    dataNext.Item2,
                    dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}
