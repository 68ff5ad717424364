/*
 * Create, read, update and delete for customer equipment, with listing scoped by client id.
 * Duplicate wraps its ICustomerEquipmentInfo result in IRight. Delete returns an ILeft of string
 * instead of the bool that New and Update return.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.Service.Customer.Equipment
{
	public interface ICustomerEquipmentService
	{
		Task<ICustomerEquipmentInfo> Get(Guid equipmentId);
		Task<IList<ICustomerEquipmentInfo>> Select(Guid clientId);

		Task<bool> New(ICustomerEquipmentInfo info);
		Task<IRight<ICustomerEquipmentInfo>> Duplicate(ICustomerEquipmentInfo equipmentInfo);
		Task<bool> Update(ICustomerEquipmentInfo info);
		Task<ILeft<string>> Delete(ICustomerEquipmentInfo info);
	}
}
