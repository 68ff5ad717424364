/*
 * Reads equipment energy entries from the local cache only, with no server request and no way to
 * create one. A null id maps to CustomerEquipmentEnergyInfo.Undefined, and Select puts that
 * sentinel at the head of the list.
 */
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.Service.Customer.Equipment
{
    public class CustomerEquipmentEnergyService : ICustomerEquipmentEnergyService
    {
        private readonly ICustomerEquipmentEnergyCache _equipmentEnergyCache;

        public CustomerEquipmentEnergyService(ICustomerEquipmentEnergyCache equipmentEnergyCache)
        {
            _equipmentEnergyCache = equipmentEnergyCache;
        }

        public async Task<ICustomerEquipmentEnergyInfo> Get(Guid? energyId)
        {
            // A null id skips the cache and returns Undefined.
            return energyId != null
                ? await _equipmentEnergyCache.Find(energyId.Value, BuildCustomerEquipmentEnergyInfo)
                : CustomerEquipmentEnergyInfo.Undefined;
        }

        public async Task<IList<ICustomerEquipmentEnergyInfo>> Select()
        {
            var energyList = await _equipmentEnergyCache.Select(BuildCustomerEquipmentEnergyInfo);
            // With five cached entries, the result has six items and Undefined at index 0. The
            // cache must return a resizable list for Insert to work.
            energyList.Insert(0, CustomerEquipmentEnergyInfo.Undefined);
            return energyList;
        }

        private ICustomerEquipmentEnergyInfo BuildCustomerEquipmentEnergyInfo(CustomerEquipmentEnergyInfoRaw energyInfo)
        {
            // Guid.Parse throws FormatException on an invalid cached Id.
            return new CustomerEquipmentEnergyInfo(Guid.Parse(energyInfo.Id), energyInfo.Name);
        }
    }
}
