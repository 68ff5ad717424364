/*
 * Refreshes the local customer equipment energy cache from a server that serves energy entries in
 * pages. UpdateCache collects them through the recursive InternalUpdateCache and inserts the whole
 * set. It moves the stored latest date forward with UpdateMetadataCache only on full success, and
 * the boolean it returns reports that same outcome to the base service.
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
    public class CustomerEquipmentEnergyCacheService :
        CacheServiceBase<Model.Customer.Raw.CustomerEquipmentEnergyInfoMetadataRaw>, ICustomerEquipmentEnergyCacheService
    {
        private readonly ICustomerEquipmentEnergyRequest _equipmentEnergyRequest;
        private readonly ICustomerEquipmentEnergyCache _equipmentEnergyCache;

        public CustomerEquipmentEnergyCacheService(ICustomerEquipmentEnergyRequest equipmentEnergyRequest,
            ICustomerEquipmentEnergyCache equipmentEnergyCache,
            ISettingsService settingsService)
            : base(equipmentEnergyCache, settingsService)
        {
            _equipmentEnergyCache = equipmentEnergyCache;
            _equipmentEnergyRequest = equipmentEnergyRequest;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (isSuccess, latestUpdatedDate, equipmentEnergies) =
                await InternalUpdateCache(serverUri, 1, fromDate);

            // Insert is awaited before the metadata update, so the date is recorded only after
            // this run's entries have been handed to the cache.
            await _equipmentEnergyCache.Insert(equipmentEnergies);

            if (isSuccess)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return isSuccess;
        }

        private async
            Task<Tuple<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentEnergyInfoRaw>>>
            InternalUpdateCache(Uri serverUri, int page,
                DateTime fromDate)
        {
            var result = await _equipmentEnergyRequest.Get(serverUri, page, fromDate);

            if (result.IsLeft)
            {
                return Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentEnergyInfoRaw>>(
                    false, string.Empty,
                    Enumerable.Empty<Model.Customer.Raw.CustomerEquipmentEnergyInfoRaw>());
            }

            // R holds the page payload, which carries its entries, its TotalPages count and its
            // LatestUpdatedDate string.
            var data = result.R;
            var dataTmp = Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentEnergyInfoRaw>>(true,
                data.LatestUpdatedDate, data.Entries.AsEnumerable());

            if (page < data.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);

                // The date taken is the later page's, not this one's. After a failure further down
                // it is the empty string, but the success flag is then false, so UpdateCache never
                // passes it on.
                return Tuple.Create<bool, string, IEnumerable<Model.Customer.Raw.CustomerEquipmentEnergyInfoRaw>>(dataNext.Item1 && dataTmp.Item1,
                    dataNext.Item2,
                    dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}
