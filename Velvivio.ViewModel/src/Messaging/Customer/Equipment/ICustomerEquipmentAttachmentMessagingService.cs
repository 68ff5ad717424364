/*
 * Declares notification methods and registration methods for customer equipment attachments, in
 * three pairs: deleted, name confirmed and name cancelled. Each Bind method takes an Action whose
 * parameters repeat, in order, the sender and payload types of its On counterpart.
 */
using System;
using Velvivio.Model.Customer.Equipment;
using Velvivio.ViewModel.Customer.Equipment;

namespace Velvivio.ViewModel.Messaging.Customer.Equipment
{
    public interface ICustomerEquipmentAttachmentMessagingService
    {
        void OnAttachmentDeleted(ICustomerEquipmentAttachmentViewModel sender, ICustomerEquipmentAttachmentInfo attachment);
        void OnAttachmentNameConfirmed(ICustomerEquipmentAttachmentValidationViewModel sender, string attachmentName);
        /// <summary>
        /// The cancellation pair carries only the sender and no payload, unlike the other two
        /// pairs.
        /// </summary>
        void OnAttachmentNameCancelled(ICustomerEquipmentAttachmentValidationViewModel sender);
        void BindAttachmentDeleted(Action<ICustomerEquipmentAttachmentViewModel, ICustomerEquipmentAttachmentInfo> callback);
        void BindAttachmentNameConfirmed(Action<ICustomerEquipmentAttachmentValidationViewModel, string> callback);
        void BindAttachmentNameCancelled(Action<ICustomerEquipmentAttachmentValidationViewModel> callback);
    }
}
