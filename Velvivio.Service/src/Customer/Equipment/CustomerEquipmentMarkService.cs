/*
 * Serves equipment marks, reading from the local cache and creating new ones on the server before
 * caching them. A null id maps to CustomerEquipmentMarkInfo.Undefined, and Select puts that
 * sentinel first in the list.
 */
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.DataSource.Customer.Equipment;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Service.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.Service.Customer.Equipment
{
    public class CustomerEquipmentMarkService : ICustomerEquipmentMarkService
    {
        private readonly ISettingsService _settingsService;
        private readonly ICustomerEquipmentMarkRequest _customerEquipmentMarkRequest;
        private readonly ICustomerEquipmentMarkCache _equipmentMarkCache;

        public CustomerEquipmentMarkService(
            ISettingsService settingsService,
            ICustomerEquipmentMarkRequest customerEquipmentMarkRequest,
            ICustomerEquipmentMarkCache equipmentMarkCache)
        {
            _settingsService = settingsService;
            _customerEquipmentMarkRequest = customerEquipmentMarkRequest;
            _equipmentMarkCache = equipmentMarkCache;
        }

        public async Task<ICustomerEquipmentMarkInfo> Get(Guid? markId)
        {
            // A null id returns Undefined without touching the cache.
            return markId != null
                ? await _equipmentMarkCache.Find(markId.Value, BuildCustomerEquipmentMarkInfo)
                : CustomerEquipmentMarkInfo.Undefined;
        }

        public async Task<IList<ICustomerEquipmentMarkInfo>> Select()
        {
            var equipmentMarkList =
                await _equipmentMarkCache.Select(BuildCustomerEquipmentMarkInfo);
            // Undefined goes to index 0, so the list has one item more than the cache holds and is
            // never empty. The cache's list must be resizable for Insert.
            equipmentMarkList.Insert(0, CustomerEquipmentMarkInfo.Undefined);
            return equipmentMarkList;
        }

        public async Task<bool> New(ICustomerEquipmentMarkInfo mark)
        {
            var server = await _settingsService.GetServerUri();
            var result = await _customerEquipmentMarkRequest.New(server, mark);
            // The mark is cached only when the server call returns true. A refused mark is never
            // stored locally, and the caller receives the server's result as is.
            if (result)
            {
                await _equipmentMarkCache.Insert(mark.ToRaw());
            }
            return result;
        }

        private ICustomerEquipmentMarkInfo BuildCustomerEquipmentMarkInfo(CustomerEquipmentMarkInfoRaw markInfo)
        {
            // Guid.Parse throws FormatException if the raw Id is not a valid Guid.
            return new CustomerEquipmentMarkInfo(Guid.Parse(markInfo.Id), markInfo.Name);
        }
    }
}
