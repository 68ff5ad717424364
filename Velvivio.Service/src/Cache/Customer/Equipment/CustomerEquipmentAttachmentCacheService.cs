/*
 * Fills the local customer equipment attachment cache from a server that returns results in pages.
 * UpdateCache asks the recursive InternalUpdateCache for pages 1 through TotalPages and inserts
 * whatever attachment entries came back. It records the latest updated date through
 * UpdateMetadataCache only after a fully successful run. The same cache object is held both here,
 * for Insert, and by the base class.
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
    public class CustomerEquipmentAttachmentCacheService :
        CacheServiceBase<Model.Customer.Raw.CustomerEquipmentAttachmentInfoMetadataRaw>,
        ICustomerEquipmentAttachmentCacheService
    {
        private readonly ICustomerEquipmentAttachmentRequest _equipmentAttachmentRequest;
        private readonly ICustomerEquipmentAttachmentCache _equipmentAttachmentCache;

        public CustomerEquipmentAttachmentCacheService(ICustomerEquipmentAttachmentRequest equipmentAttachmentRequest,
            ICustomerEquipmentAttachmentCache equipmentAttachmentCache,
            ISettingsService settingsService)
            : base(equipmentAttachmentCache, settingsService)
        {
            _equipmentAttachmentRequest = equipmentAttachmentRequest;
            _equipmentAttachmentCache = equipmentAttachmentCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            // The tuple is deconstructed by position into the success flag, the latest date string
            // and the attachment entries.
            var (isSuccess, latestUpdatedDate, equipmentAttachments) =
                await InternalUpdateCache(serverUri, 1, fromDate);

            await _equipmentAttachmentCache.Insert(equipmentAttachments);

            if (isSuccess)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return isSuccess;
        }

        /// <summary>
        /// Example with TotalPages 3: page 1 succeeds and recurses, then page 2 returns Left, so it
        /// yields (false, empty string, no entries) and page 3 is never requested. Page 1 then
        /// returns false &amp;&amp; true = false, an empty date and only its own entries.
        /// UpdateCache still inserts those entries but skips the metadata update.
        /// </summary>
        private async
            Task<Tuple<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentAttachmentInfoRaw>>>
            InternalUpdateCache(Uri serverUri, int page,
                DateTime fromDate)
        {
            var result = await _equipmentAttachmentRequest.Get(serverUri, page, fromDate);

            if (result.IsLeft)
            {
                // The explicit type arguments pin the third item to IEnumerable of the raw type,
                // matching the declared return type.
                return Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentAttachmentInfoRaw>>(
                    false, string.Empty,
                    Enumerable.Empty<Model.Customer.Raw.CustomerEquipmentAttachmentInfoRaw>());
            }

            var data = result.R;
            var dataTmp = Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentAttachmentInfoRaw>>(true,
                data.LatestUpdatedDate, data.Entries.AsEnumerable());

            if (page < data.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);

                return Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentAttachmentInfoRaw>>(dataNext.Item1 && dataTmp.Item1,
                    dataNext.Item2, 
                    dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}
