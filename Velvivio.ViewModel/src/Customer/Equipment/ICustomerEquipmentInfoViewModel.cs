/*
 * Wraps one equipment model together with the name displayed for it.
 */
using Velvivio.Model.Customer.Equipment;

namespace Velvivio.ViewModel.Customer.Equipment
{
	public interface ICustomerEquipmentInfoViewModel
	{
		string Name { get; }

		ICustomerEquipmentInfo CustomerEquipmentInfo { get; }
	}
}
