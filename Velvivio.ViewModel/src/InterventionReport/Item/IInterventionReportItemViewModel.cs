/*
 * Loads one report line by report id and line id, together with its item type and a
 * multi-repairmen flag.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.InterventionReport.ItemType;

namespace Velvivio.ViewModel.InterventionReport.Item
{
	public interface IInterventionReportItemViewModel
	{
		Task Load(Guid interventionReportId, Guid interventionReportItemId, InterventionReportItemTypeEnum type, bool isMultiRepairmen);
	}
}
