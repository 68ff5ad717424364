/*
 * Equipment energy lookup by a nullable id and a listing of energies; unlike its sibling services
 * it has no creation call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Customer.Equipment;

namespace Velvivio.Service.Customer.Equipment
{
	public interface ICustomerEquipmentEnergyService
	{
		Task<ICustomerEquipmentEnergyInfo> Get(Guid? energyId);
		Task<IList<ICustomerEquipmentEnergyInfo>> Select();
	}
}
