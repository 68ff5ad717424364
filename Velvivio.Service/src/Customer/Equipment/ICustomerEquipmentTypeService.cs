/*
 * Equipment type lookup by a nullable id, listing all types or only those for one mark id, and
 * creation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Customer.Equipment;

namespace Velvivio.Service.Customer.Equipment
{
	public interface ICustomerEquipmentTypeService
	{
		Task<ICustomerEquipmentTypeInfo> Get(Guid? typeId);
		Task<IList<ICustomerEquipmentTypeInfo>> Select();
		Task<IList<ICustomerEquipmentTypeInfo>> SelectByMark(Guid markId);
		Task<bool> New(ICustomerEquipmentTypeInfo type);
	}
}
