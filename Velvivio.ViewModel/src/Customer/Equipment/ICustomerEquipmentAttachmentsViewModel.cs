/*
 * Loads the attachment list of one equipment, identified by customer and equipment ids, shown
 * inline or as a popup.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public interface ICustomerEquipmentAttachmentsViewModel
    {
        Task Initialize(Guid customerId, Guid equipmentId, bool showAsPopup);
    }
}
