/*
 * Equipment links for an intervention. Callers can list them, link or unlink one by intervention
 * id with a bool result, and refresh the cache from raw equipment rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Intervention.Raw;

namespace Velvivio.Service.Intervention.Equipment
{
	public interface IInterventionEquipmentService
	{
		Task<IList<IInterventionEquipmentInfo>> Get(Guid interventionId);
		Task<bool> Link(Guid interventionId, IInterventionEquipmentInfo interventionEquipment);
		Task<bool> Unlink(Guid interventionId, IInterventionEquipmentInfo interventionEquipment);

		Task UpdateCache(IEnumerable<InterventionEquipmentRaw> equipments);
	}
}
