/*
 * Equipment category lookup by a nullable id, a listing of all categories, and creation with a
 * bool result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Customer.Equipment;

namespace Velvivio.Service.Customer.Equipment
{
	public interface ICustomerEquipmentCategoryService
	{
		Task<ICustomerEquipmentCategoryInfo> Get(Guid? categoryId);
		Task<IList<ICustomerEquipmentCategoryInfo>> Select();
		Task<bool> New(ICustomerEquipmentCategoryInfo category);
	}
}
