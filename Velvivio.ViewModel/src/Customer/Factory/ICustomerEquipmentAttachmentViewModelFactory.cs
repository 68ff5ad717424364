/*
 * Creates the view model for one customer equipment attachment synchronously from its attachment
 * model.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.ViewModel.Customer.Equipment;

namespace Velvivio.ViewModel.Customer.Factory
{
	public interface ICustomerEquipmentAttachmentViewModelFactory
	{
		ICustomerEquipmentAttachmentViewModel CreateViewModel(ICustomerEquipmentAttachmentInfo attachment);
	}
}
