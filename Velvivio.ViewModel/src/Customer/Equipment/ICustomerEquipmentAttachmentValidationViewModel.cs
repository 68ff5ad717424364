/*
 * Prepares validation of an equipment attachment from a file path and name, next to the existing
 * attachment list, optionally as a popup.
 */
using System.Collections.Generic;
using Velvivio.Model.Customer.Equipment;

namespace Velvivio.ViewModel.Customer.Equipment
{
	public interface ICustomerEquipmentAttachmentValidationViewModel
	{
		void Initialize(string path, string name, IList<ICustomerEquipmentAttachmentInfo> attachments, bool showAsPopup);
	}
}
