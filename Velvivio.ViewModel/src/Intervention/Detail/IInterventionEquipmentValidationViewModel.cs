/*
 * Validation view for a set of equipment ids on an intervention. Initialization takes the
 * connected user, the intervention and the ids. ClosePopupCommand is the toolkit's async command,
 * written fully qualified.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Model.View;
using Velvivio.Toolkit.Command;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionEquipmentValidationViewModel
	{
		Velvivio.Toolkit.Command.IAsyncCommand ClosePopupCommand { get; }

		bool IsActionRunning { get; }

		CustomInitialization Initialization(IUser connectedUser, IIntervention intervention, IList<Guid> equipmentIds);
	}
}
