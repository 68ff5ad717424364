/*
 * Loads customer equipment categories from a paged server request into the local category cache.
 * UpdateCache starts InternalUpdateCache at page 1, which recurses page by page up to TotalPages.
 * It returns a combined success flag, the last page's latest updated date and all category
 * entries. The entries are inserted in every case, but UpdateMetadataCache receives the date only
 * when all pages succeeded.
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
    public class
        CustomerEquipmentCategoryCacheService : CacheServiceBase<
            Model.Customer.Raw.CustomerEquipmentCategoryInfoMetadataRaw>,
        ICustomerEquipmentCategoryCacheService
    {
        private readonly ICustomerEquipmentCategoryRequest _equipmentCategoryRequest;
        /// <summary>
        /// This is the same cache object given to the base constructor, kept with its own type so
        /// that Insert can be called directly.
        /// </summary>
        private readonly ICustomerEquipmentCategoryCache _equipmentCategoryCache;

        public CustomerEquipmentCategoryCacheService(ICustomerEquipmentCategoryRequest equipmentCategoryRequest,
            ICustomerEquipmentCategoryCache equipmentCategoryCache,
            ISettingsService settingsService)
            : base(equipmentCategoryCache, settingsService)
        {
            _equipmentCategoryCache = equipmentCategoryCache;
            _equipmentCategoryRequest = equipmentCategoryRequest;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (isSuccess, latestUpdatedDate, equipmentCategories) =
                await InternalUpdateCache(serverUri, 1, fromDate);

            await _equipmentCategoryCache.Insert(equipmentCategories);

            if (isSuccess)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return isSuccess;
        }

        private async
            Task<Tuple<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentCategoryInfoRaw>>>
            InternalUpdateCache(Uri serverUri, int page,
                DateTime fromDate)
        {
            var result = await _equipmentCategoryRequest.Get(serverUri, page, fromDate);

            // A Left result counts as failure, giving no entries and an empty date, and it makes
            // every caller up the chain report false.
            if (result.IsLeft)
            {
                return Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentCategoryInfoRaw>>(
                    false, string.Empty,
                    Enumerable.Empty<Model.Customer.Raw.CustomerEquipmentCategoryInfoRaw>());
            }

            var data = result.R;
            var dataTmp = Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentCategoryInfoRaw>>(true,
                data.LatestUpdatedDate, data.Entries.AsEnumerable());

            // With TotalPages 2, page 1 recurses once and page 2 finds 2 < 2 false, so it returns
            // its own tuple. Page 1 then places its entries ahead of page 2's.
            if (page < data.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);

                return Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentCategoryInfoRaw>>(dataNext.Item1 && dataTmp.Item1,
                    dataNext.Item2,
                    dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}
