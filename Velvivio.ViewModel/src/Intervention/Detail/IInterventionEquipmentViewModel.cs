/*
 * Display data for one equipment on an intervention: its id, name and descriptive strings, plus
 * one async command for its actions.
 */
using System;
using Velvivio.Toolkit.Command;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionEquipmentViewModel
	{
		Guid EquipmentId { get; }

		string Name { get; }

		string MarkName { get; }

		string TypeName { get; }

		string CategoryName { get; }

		string EnergyName { get; }

		string Reference { get; }

		IAsyncCommand ActionEquipmentCommand { get; }
	}
}
