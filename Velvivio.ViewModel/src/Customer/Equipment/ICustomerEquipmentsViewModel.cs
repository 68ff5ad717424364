/*
 * Equipment list for one customer. Initialization takes the customer id, and Equipments holds one
 * view model per equipment. CountEquipments is a settable string, so the shown count is text
 * rather than a number, and the busy and found flags drive the view's states.
 */
using System;
using Velvivio.Model.View;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Controls;

namespace Velvivio.ViewModel.Customer.Equipment
{
	public interface ICustomerEquipmentsViewModel
	{
		IAsyncCommand CreateEquipmentCommand { get; }

		ExtendedObservableCollection<ICustomerEquipmentInfoViewModel> Equipments { get; }

		bool IsActionRunning { get; }

		bool IsResultFound { get; }

		string CountEquipments { get; set; }

		CustomInitialization Initialization(Guid customerId);
	}
}
