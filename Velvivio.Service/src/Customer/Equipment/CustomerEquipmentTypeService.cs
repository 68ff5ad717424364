/*
 * Serves customer equipment types from a local cache and creates new ones on the server. A new
 * type is sent to the server first and written to the cache only when the server reports success,
 * so a failed request leaves the cache unchanged. The Undefined entry stands for a missing type:
 * Get returns it for a null id and Select puts it first in the list.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.DataSource.Customer.Equipment;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Customer.Equipment
{
    public class CustomerEquipmentTypeService : ICustomerEquipmentTypeService
    {
        private readonly ISettingsService _settingsService;
        private readonly ICustomerEquipmentTypeRequest _customerEquipmentTypeRequest;
        private readonly ICustomerEquipmentTypeCache _equipmentTypeCache;

        public CustomerEquipmentTypeService(ISettingsService settingsService, ICustomerEquipmentTypeRequest customerEquipmentTypeRequest,
            ICustomerEquipmentTypeCache equipmentTypeCache)
        {
            _settingsService = settingsService;
            _customerEquipmentTypeRequest = customerEquipmentTypeRequest;
            _equipmentTypeCache = equipmentTypeCache;
        }

        public async Task<ICustomerEquipmentTypeInfo> Get(Guid? typeId)
        {
            if (typeId.HasValue)
            {
                return await _equipmentTypeCache.Find(typeId.Value, BuildCustomerEquipmentTypeInfo);
            }

            return CustomerEquipmentTypeInfo.Undefined;
        }

        public async Task<IList<ICustomerEquipmentTypeInfo>> Select()
        {
            var types = await _equipmentTypeCache.Select(BuildCustomerEquipmentTypeInfo);
            // Undefined goes in at index 0, so a list built from three cached types has four
            // entries with Undefined first. SelectByMark adds no such entry.
            types.Insert(0, CustomerEquipmentTypeInfo.Undefined);
            return types;
        }

        public async Task<IList<ICustomerEquipmentTypeInfo>> SelectByMark(Guid markId)
        {
            var sMarkId = markId.ToString();
            // Mark ids are stored as strings, so the Guid is compared in its ToString form.
            return await _equipmentTypeCache.Select(e => e.MarkId == sMarkId, BuildCustomerEquipmentTypeInfo);
        }

        public async Task<bool> New(ICustomerEquipmentTypeInfo type)
        {
            var serverUri = await _settingsService.GetServerUri();
            var success = await _customerEquipmentTypeRequest.New(serverUri, type);
            
            //save new type locally
            if (success)
            {
                await _equipmentTypeCache.Insert(type.ToRaw());
            }

            return success;
        }

        /// <summary>
        /// Both the type id and the mark id must parse as Guids, or Guid.Parse throws while the
        /// record is being built.
        /// </summary>
        private ICustomerEquipmentTypeInfo BuildCustomerEquipmentTypeInfo(CustomerEquipmentTypeInfoRaw typeInfo)
        {
            var id = Guid.Parse(typeInfo.Id);
            var markId = Guid.Parse(typeInfo.MarkId);
            return new CustomerEquipmentTypeInfo(id, markId, typeInfo.Name);
        }
    }
}
