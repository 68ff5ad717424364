/*
 * Creates an equipment info view model from its model. Unlike the attachment factory, this
 * creation is asynchronous.
 */
using System.Threading.Tasks;
using Velvivio.Model.Customer.Equipment;
using Velvivio.ViewModel.Customer.Equipment;

namespace Velvivio.ViewModel.Customer.Factory
{
	public interface ICustomerEquipmentInfoViewModelFactory
	{
		Task<ICustomerEquipmentInfoViewModel> CreateViewModel(ICustomerEquipmentInfo equipmentInfo);
	}
}
