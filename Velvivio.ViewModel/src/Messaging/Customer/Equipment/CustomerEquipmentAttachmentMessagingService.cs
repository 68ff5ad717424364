/*
 * Carries three attachment events for customer equipment between screens, each under its own key
 * and all under one static subscriber object: a deleted attachment, a confirmed attachment name
 * and a cancelled naming. Every Bind method drops that subscriber's earlier handler for its key
 * before subscribing. The confirm and cancel handlers each remove only themselves when they fire.
 * After a confirm, the cancel handler stays bound until its next bind or its own message.
 */
using System;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Customer.Equipment;

namespace Velvivio.ViewModel.Messaging.Customer.Equipment
{
    /// <summary>
    /// The naming answer (confirmed or cancelled) is one-shot; the delete handler stays bound until
    /// the next bind.
    /// </summary>
    public class CustomerEquipmentAttachmentMessagingService : ICustomerEquipmentAttachmentMessagingService
    {
        private static readonly object UniqueSubscriber = new object();

        private readonly IMessagingService _messagingService;

        public CustomerEquipmentAttachmentMessagingService(IMessagingService messagingService) =>
            _messagingService = messagingService;

        /// <summary>
        /// The key and the sender and argument types sent here match those given in
        /// BindAttachmentDeleted.
        /// </summary>
        public void OnAttachmentDeleted(ICustomerEquipmentAttachmentViewModel sender, ICustomerEquipmentAttachmentInfo attachment) =>
            _messagingService.Send(sender, "DELETE_CUSTOMER_EQUIPMENT_ATTACHMENT", attachment);

        public void OnAttachmentNameConfirmed(ICustomerEquipmentAttachmentValidationViewModel sender, string attachmentName) =>
            _messagingService.Send(sender, "CONFIRM_CUSTOMER_EQUIPMENT_ATTACHMENT_NAME", attachmentName);

        /// <summary>
        /// Sent with no argument, so its subscription uses the single-type overload to match.
        /// </summary>
        public void OnAttachmentNameCancelled(ICustomerEquipmentAttachmentValidationViewModel sender) =>
            _messagingService.Send(sender, "CANCEL_CUSTOMER_EQUIPMENT_ATTACHMENT_NAME");

        public void BindAttachmentDeleted(Action<ICustomerEquipmentAttachmentViewModel, ICustomerEquipmentAttachmentInfo> callback)
        {
            // The delete handler is not removed when it fires, so it receives every delete until
            // it is replaced.
            _messagingService.Unsubscribe<ICustomerEquipmentAttachmentViewModel, ICustomerEquipmentAttachmentInfo>(UniqueSubscriber, "DELETE_CUSTOMER_EQUIPMENT_ATTACHMENT");
            _messagingService.Subscribe<ICustomerEquipmentAttachmentViewModel, ICustomerEquipmentAttachmentInfo>(UniqueSubscriber, "DELETE_CUSTOMER_EQUIPMENT_ATTACHMENT", (sender, arg) =>
            {
                callback?.Invoke(sender, arg);
            });
        }

        public void BindAttachmentNameConfirmed(Action<ICustomerEquipmentAttachmentValidationViewModel, string> callback)
        {
            UnbindAttachmentNameConfirmed();
            _messagingService.Subscribe<ICustomerEquipmentAttachmentValidationViewModel, string>(UniqueSubscriber, "CONFIRM_CUSTOMER_EQUIPMENT_ATTACHMENT_NAME", (sender, arg) =>
            {
                // Unbinding comes before the callback so that a callback which binds again is not
                // undone.
                UnbindAttachmentNameConfirmed();
                callback?.Invoke(sender, arg);
            });
        }

        public void BindAttachmentNameCancelled(Action<ICustomerEquipmentAttachmentValidationViewModel> callback)
        {
            UnbindAttachmentNameCancelled();
            _messagingService.Subscribe<ICustomerEquipmentAttachmentValidationViewModel>(UniqueSubscriber, "CANCEL_CUSTOMER_EQUIPMENT_ATTACHMENT_NAME", sender =>
            {
                // Only the cancel key is unbound here; a pending confirm handler stays in place.
                UnbindAttachmentNameCancelled();
                callback?.Invoke(sender);
            });
        }

        private void UnbindAttachmentNameConfirmed() =>
            _messagingService.Unsubscribe<ICustomerEquipmentAttachmentValidationViewModel, string>(UniqueSubscriber, "CONFIRM_CUSTOMER_EQUIPMENT_ATTACHMENT_NAME");

        private void UnbindAttachmentNameCancelled() =>
            _messagingService.Unsubscribe<ICustomerEquipmentAttachmentValidationViewModel>(UniqueSubscriber, "CANCEL_CUSTOMER_EQUIPMENT_ATTACHMENT_NAME");
    }
}
