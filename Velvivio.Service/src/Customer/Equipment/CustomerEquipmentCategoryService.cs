/*
 * Serves equipment categories, reading from the local cache and creating new ones on the server
 * before caching them. Get and Select both use CustomerEquipmentCategoryInfo.Undefined: it stands
 * in for a missing id and heads every list.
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
    public class CustomerEquipmentCategoryService : ICustomerEquipmentCategoryService
    {
        private readonly ISettingsService _settingsService;
        private readonly ICustomerEquipmentCategoryRequest _customerEquipmentCategoryRequest;
        private readonly ICustomerEquipmentCategoryCache _equipmentCategoryCache;

        public CustomerEquipmentCategoryService(
            ISettingsService settingsService,
            ICustomerEquipmentCategoryRequest customerEquipmentCategoryRequest,
            ICustomerEquipmentCategoryCache equipmentCategoryCache)
        {
            _settingsService = settingsService;
            _customerEquipmentCategoryRequest = customerEquipmentCategoryRequest;
            _equipmentCategoryCache = equipmentCategoryCache;
        }

        public async Task<ICustomerEquipmentCategoryInfo> Get(Guid? categoryId)
        {
            // A null id returns the Undefined sentinel without a cache lookup.
            return categoryId != null
                ? await _equipmentCategoryCache.Find(categoryId.Value, BuildCustomerEquipmentCategoryInfo)
                : CustomerEquipmentCategoryInfo.Undefined;
        }

        public async Task<IList<ICustomerEquipmentCategoryInfo>> Select()
        {
            var categoryList = await _equipmentCategoryCache.Select(BuildCustomerEquipmentCategoryInfo);
            // Undefined is always placed first, so three cached categories give four items. Insert
            // needs the list returned by the cache to be resizable; a fixed-size list would throw
            // NotSupportedException.
            categoryList.Insert(0, CustomerEquipmentCategoryInfo.Undefined);
            return categoryList;
        }

        public async Task<bool> New(ICustomerEquipmentCategoryInfo category)
        {
            var server = await _settingsService.GetServerUri();
            var result = await _customerEquipmentCategoryRequest.New(server, category);
            // The cache is written only when the server accepts the category. On false the cache
            // is unchanged, so local data never shows a category the server refused.
            if (result)
            {
                await _equipmentCategoryCache.Insert(category.ToRaw());
            }
            return result;
        }

        private ICustomerEquipmentCategoryInfo BuildCustomerEquipmentCategoryInfo(CustomerEquipmentCategoryInfoRaw categoryInfo)
        {
            // Guid.Parse throws FormatException if the cached Id is not a valid Guid.
            return new CustomerEquipmentCategoryInfo(Guid.Parse(categoryInfo.Id), categoryInfo.Name);
        }
    }
}
