/*
 * Custom field reads by intervention id, a per-field update that returns a bool, and a cache
 * refresh from a single InterventionCustomFieldsRaw object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Model.Intervention.Raw;

namespace Velvivio.Service.Intervention.CustomField
{
	public interface IInterventionCustomFieldService
	{
		Task<IList<IInterventionCustomField>> GetByInterventionId(Guid interventionId);
		Task<bool> Update(IInterventionCustomField customField);

		Task UpdateCache(InterventionCustomFieldsRaw customFields);
	}
}
