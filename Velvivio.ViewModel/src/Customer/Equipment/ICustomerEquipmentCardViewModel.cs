/*
 * Equipment card contract. Initialization takes the owning customer id, the equipment and nullable
 * editing and popup flags. The three index properties track the selected mark, type and category,
 * and each Add method adds a new entry to its list.
 */
using System;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.Customer.Equipment
{
	public interface ICustomerEquipmentCardViewModel
	{
		int MarkIndex { get; set; }

		int TypeIndex { get; set; }

		int CategoryIndex { get; set; }

		CustomInitialization Initialization(Guid customerId, ICustomerEquipmentInfo equipmentInfo, bool? isEditing, bool? showAsPopup);

		void AddEquipmentMark();

		void AddEquipmentType();

		void AddEquipmentCategory();
	}
}
