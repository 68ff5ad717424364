/*
 * Equipment mark lookup by a nullable id, a listing of marks, and creation that reports a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Customer.Equipment;

namespace Velvivio.Service.Customer.Equipment
{
	public interface ICustomerEquipmentMarkService
	{
		Task<ICustomerEquipmentMarkInfo> Get(Guid? markId);
		Task<IList<ICustomerEquipmentMarkInfo>> Select();
		Task<bool> New(ICustomerEquipmentMarkInfo mark);
	}
}
